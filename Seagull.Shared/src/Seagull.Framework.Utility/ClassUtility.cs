// Object helpers shared by the programs.
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Seagull.Framework.Utility
{
    public static class ClassUtility
    {
        /// <summary>
        /// A full copy of a [Serializable] object graph, made by serialising it and reading it back.
        /// </summary>
        public static T DeepClone<T>(T source)
        {
            if (source == null)
                return default(T);

            BinaryFormatter formatter = new BinaryFormatter();
            using (MemoryStream stream = new MemoryStream())
            {
                formatter.Serialize(stream, source);
                stream.Position = 0;
                return (T)formatter.Deserialize(stream);
            }
        }
    }
}
