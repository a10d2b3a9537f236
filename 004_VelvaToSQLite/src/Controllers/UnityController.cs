/*
 * Holds one lazily created, process-wide Unity container. The Container getter and the
 * parameterless RegisterTypes both create it and register the defaults on first use. SmartApp must
 * therefore be set before either runs, because its current value is registered as an instance.
 */
using VelvaTo.SQLite.Interfaces;
using VelvaTo.SQLite.Utilities;
using VelvaTo.SQLite.Views.Component;
using Unity;
using Unity.Lifetime;

namespace VelvaTo.SQLite.Controllers
{
    public static class UnityController
    {
        public static ISmartApp SmartApp { get; set; }
        static IUnityContainer container;

        public static IUnityContainer Container
        {
            get
            {
                if (container == null)
                {
                    container = new UnityContainer();
                    RegisterTypes(container);
                }
                return container;
            }
        }

        public static void RegisterTypes()
        {
            if (container == null)
            {
                container = new UnityContainer();
                RegisterTypes(container);
            }
        }

        public static void RegisterTypes(IUnityContainer container)
        {
            container.RegisterType<ISmartApp, SmartApp>(new ContainerControlledLifetimeManager());
            // The instance registration uses whatever SmartApp holds at this moment and, made last,
            // replaces the type mapping. Reassigning the property later does not change the container.
            container.RegisterInstance(SmartApp);
            container.RegisterType<ComboBox>();

            container.RegisterType<HTTPUtility>();
        }

        /// <summary>
        /// If no container exists yet, this creates an empty one without the defaults, and the
        /// Container getter will not add them afterwards. Register the defaults first.
        /// </summary>
        public static void RegisterType<T>()
        {
            if (container == null)
            {
                container = new UnityContainer();
            }
            container.RegisterType<T>();
        }
    }
}
