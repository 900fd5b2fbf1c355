using System;
using System.Runtime.Serialization;
using System.Reflection;

namespace LantaRa
{
    public sealed class VersionDeserializationBinder : SerializationBinder
    {
        /// <summary>
        /// Every type name is resolved against the executing assembly and the recorded assembly
        /// name is ignored, so saves bind to this build's types. Null is returned on empty names
        /// and also when no type is found.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            if (!string.IsNullOrEmpty(assemblyName) && !string.IsNullOrEmpty(typeName))
            {
                Type typeToDeserialize = null;

                // For each assemblyName/typeName that you want to deserialize to
                // a different type, set typeToDeserialize to the desired type.
                String exeAssembly = Assembly.GetExecutingAssembly().FullName;

                // The following line of code returns the type.
                typeToDeserialize = Type.GetType(String.Format("{0}, {1}", typeName, exeAssembly));

                return typeToDeserialize;
            }

            return null;
        }
    }
}
