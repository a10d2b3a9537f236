/*
 * Builds a new runtime class from a DataTable's schema, in which each column becomes a public
 * read/write property of the column's DataType backed by a private field. The type is emitted into
 * a fresh run-only dynamic assembly on every call, so two calls with the same className yield two
 * distinct types.
 */
using System.Data;
using System.Reflection;
using System.Reflection.Emit;
using System;

namespace VelvaTo.SQLite.Extensions
{
public static class DataTableExtensions
{
    public static Type CreateTypeFromDataTable(this DataTable dataTable, string className)
    {
        AssemblyName assemblyName = new AssemblyName("DataTableExtensions");
        // AssemblyBuilderAccess.Run keeps the assembly in memory only, so it cannot be saved to
        // disk.
        AssemblyBuilder assemblyBuilder = AppDomain.CurrentDomain.DefineDynamicAssembly(assemblyName, AssemblyBuilderAccess.Run);
        ModuleBuilder moduleBuilder = assemblyBuilder.DefineDynamicModule("DynamicModule");
        TypeBuilder typeBuilder = moduleBuilder.DefineType(className, TypeAttributes.Public);

        foreach (DataColumn column in dataTable.Columns)
        {
            string propertyName = column.ColumnName;
            Type propertyType = column.DataType;

            // A column "Id" of Int32 gives field _Id, property Id and accessors get_Id and set_Id.
            FieldBuilder fieldBuilder = typeBuilder.DefineField("_" + propertyName, propertyType, FieldAttributes.Private);
            PropertyBuilder propertyBuilder = typeBuilder.DefineProperty(propertyName, System.Reflection.PropertyAttributes.HasDefault, propertyType, null);

            // SpecialName and the get_/set_ naming match what C# emits for property accessors.
            MethodBuilder getMethodBuilder = typeBuilder.DefineMethod("get_" + propertyName,
                MethodAttributes.Public | MethodAttributes.SpecialName | MethodAttributes.HideBySig,
                propertyType, Type.EmptyTypes);
            ILGenerator getIl = getMethodBuilder.GetILGenerator();
            getIl.Emit(OpCodes.Ldarg_0);
            getIl.Emit(OpCodes.Ldfld, fieldBuilder);
            getIl.Emit(OpCodes.Ret);

            MethodBuilder setMethodBuilder = typeBuilder.DefineMethod("set_" + propertyName,
                MethodAttributes.Public | MethodAttributes.SpecialName | MethodAttributes.HideBySig,
                null, new Type[] { propertyType });
            ILGenerator setIl = setMethodBuilder.GetILGenerator();
            setIl.Emit(OpCodes.Ldarg_0);
            setIl.Emit(OpCodes.Ldarg_1);
            setIl.Emit(OpCodes.Stfld, fieldBuilder);
            setIl.Emit(OpCodes.Ret);

            propertyBuilder.SetGetMethod(getMethodBuilder);
            propertyBuilder.SetSetMethod(setMethodBuilder);
        }

        // No constructor is defined, so CreateType supplies a public parameterless one.
        return typeBuilder.CreateType();
    }
}
}
