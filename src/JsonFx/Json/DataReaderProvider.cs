/*
 * Maps content types to IDataReader instances so that a reader can be chosen from a Content-Type
 * header. The constructor indexes the readers by their ContentType, ignoring case. Find reduces
 * the header to its media type with DataWriterProvider.ParseMediaType and then looks that up.
 */
using System.Collections.Generic;
using System;

namespace JsonFx.Json
{
    /// <summary>
    /// Container for many IDataReaders
    /// </summary>
    public class DataReaderProvider : IDataReaderProvider
    {
        #region Fields
        private readonly IDictionary<string, IDataReader> ReadersByMime =
            new Dictionary<string, IDataReader>(StringComparer.OrdinalIgnoreCase);
        #endregion

        public DataReaderProvider(IEnumerable<IDataReader> readers)
        {
            if (readers != null)
            {
                foreach (IDataReader reader in readers)
                {
                    if (!String.IsNullOrEmpty(reader.ContentType))
                    {
                        // A later reader with the same content type replaces an earlier one.
                        // Readers with a null or empty ContentType are skipped.
                        this.ReadersByMime[reader.ContentType] = reader;
                    }
                }
            }
        }

        public IDataReader Find(string contentTypeHeader)
        {
            string contentType = DataWriterProvider.ParseMediaType(contentTypeHeader);
            if (this.ReadersByMime.ContainsKey(contentType))
            {
                return this.ReadersByMime[contentType];
            }
            // Returns null when no reader is registered for the parsed media type.
            return null;
        }
    }
}
