/*
 * Declares an attribute that takes one string argument and stores none of it.
 */
using System;
using System.Resources;

using VelvaTo.Core;

namespace App.Records
{
    class AssemblyInfoAttribute : Attribute
    { 
        public AssemblyInfoAttribute(string str) 
        {
        }
    }
}
