using System;
using System.IO;
using LogLib;

namespace Rallerix.SupportDLL
{
    /// <summary>
    ///     Base of the usage-reporting tables. Each row is stored as a file of its own until
    ///     <see cref="CdsClientManager" /> has posted it.
    /// </summary>
    public abstract class CdsClientBase
    {
        public abstract string TableName { get; }

        public abstract object CreateRowObject();

        public string TrimEndCr(string value)
        {
            return value.TrimEnd('\r', '\n');
        }

        /// <summary>
        ///     Stores <paramref name="row" /> in the client's store folder for posting. The file gets its
        ///     row name only once it is complete, so the poster never reads half a row.
        /// </summary>
        protected void SerializeToFile(object row)
        {
            var fileName = Path.Combine(CdsClientManager.StoreFolder, Guid.NewGuid().ToString());
            Serializer.Serialize(fileName + ".tmp", Serializer.SerializeJson(TableName, row, "table", "data"));
            File.Move(fileName + ".tmp", fileName + CdsClientManager.RowFileExtension);
        }
    }
}
