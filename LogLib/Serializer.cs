using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Text;
using System.Runtime.Serialization.Json;

namespace LogLib
{
    /// <summary>
    /// Writes objects to DES-encrypted binary files and reads them back. Also builds a JSON wrapper
    /// around contract-serialized data.
    /// </summary>
    public static class Serializer
    {
        #region Fields
        /// <summary>
        ///     Key used for DES encryption
        /// </summary>
        private static readonly byte[] Key = {0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08};

        /// <summary>
        ///     IV used for DES encryption
        /// </summary>
        private static readonly byte[] Iv = {0x08, 0x07, 0x06, 0x05, 0x04, 0x03, 0x02, 0x01};

        /// <summary>
        /// Service provider.
        /// </summary>
        private static readonly DESCryptoServiceProvider Des = new DESCryptoServiceProvider();
        
        /// <summary>
        /// Instance of <see cref="BinaryFormatter"/> this class uses for serialization/deserialization.
        /// It rebuilds only the types the store holds.
        /// </summary>
        private static readonly BinaryFormatter BinaryFormatter = new BinaryFormatter { Binder = new StoredTypeBinder() };

        #endregion
        #region Methods

        /// <summary>
        ///     Uses <see cref="BinaryFormatter" /> to serialize <paramref name="value" />  into <paramref name="fileName" />
        /// </summary>
        /// <param name="fileName">File name</param>
        /// <param name="value">object that needs to be serialized</param>
        public static void Serialize(string fileName, object value)
        {
            // Key and IV are set on the shared provider before every call. The same pair is used
            // in both directions, so changing either makes existing files unreadable.
            Des.Key = Key;
            Des.IV = Iv;

            using (Stream fs = File.Open(fileName, FileMode.Create))
            {
                // The CryptoStream is disposed before the file stream, which writes the final
                // padded block. Closing them in the other order would leave the ciphertext
                // incomplete.
                using (var encryptWriter = new CryptoStream(fs, Des.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    // Any serializable type is written here, but Deserialize rebuilds only strings
                    // and Guids. Other values stored this way cannot be read back.
                    BinaryFormatter.Serialize(encryptWriter, value);
                }
            }
        }

        /// <summary>
        ///     Uses <see cref="BinaryFormatter" /> to deserialize file and returns deserialized object
        /// </summary>
        /// <param name="fileName">File name</param>
        /// <returns>
        ///     Returns null if the file does not exists. Otherwise returns deserialized value of the
        ///     <paramref name="fileName" />
        /// </returns>
        public static object Deserialize(string fileName)
        {
            // A missing file yields null rather than an exception.
            if (!File.Exists(fileName))
            {
                return null;
            }
            Des.Key = Key;
            Des.IV = Iv;

            object result;
            using (Stream fs = File.Open(fileName, FileMode.Open))
            {
                using (var encryptReader = new CryptoStream(fs, Des.CreateDecryptor(), CryptoStreamMode.Read))
                {
                    // Throws SerializationException when the file holds a type the binder refuses,
                    // and a cryptographic exception when decryption fails.
                    result = BinaryFormatter.Deserialize(encryptReader);
                }
            }
            return result;
        }
        #endregion

        /// <summary>
        ///     Refuses every type but the text and ids the store holds, so a changed file rebuilds no other object.
        /// </summary>
        private sealed class StoredTypeBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // A type that cannot be resolved gives null, which fails the check below and is
                // refused as well.
                var type = Type.GetType(typeName + ", " + assemblyName);
                if (type != typeof(string) && type != typeof(Guid))
                {
                    throw new SerializationException("Serializer:: type not allowed in the store: " + typeName);
                }
                return type;
            }
        }

        /// <summary>
        /// Wraps the data under two caller-named keys. With tableName "T", firstArg "table",
        /// secondArg "rows" and data new[] {1, 2}, the result is {"table":"T","rows":[1,2]}. Null
        /// data gives an empty string, not JSON.
        /// </summary>
        public static string SerializeJson(string tableName, object inputData, string firstArg, string secondArg)
        {
            if (inputData == null)
            {
                return "";
            }
            var jsonSerializer = new DataContractJsonSerializer(inputData.GetType());
            using (var ms = new MemoryStream())
            {
                jsonSerializer.WriteObject(ms, inputData);
                var jsonString = Encoding.UTF8.GetString(ms.ToArray());
                var retValue = new StringBuilder();
                retValue.Append("{\"");
                retValue.Append(firstArg);
                retValue.Append("\":\"");
                retValue.Append(tableName);
                retValue.Append("\",\"");
                retValue.Append(secondArg);
                retValue.Append("\":");
                retValue.Append(jsonString);
                retValue.Append("}");
                return retValue.ToString();
            }
        }
    }
}
