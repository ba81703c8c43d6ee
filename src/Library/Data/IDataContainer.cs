using System.Collections.Generic;
using Branovia.BitcoinDealer.Library.Collections;

namespace Branovia.BitcoinDealer.Library.Data
{
    /// <summary>
    /// Storage of record rows, one table per record type, keyed by the record's primary key.
    /// </summary>
    public interface IDataContainer
    {
        IEnumerable<T> GetData<T>() where T : new();

        /// <summary>
        /// Inserts the row, or replaces the stored row with the same key.
        /// </summary>
        void Save(object item);

        void Delete(object item);

        /// <summary>
        /// Deletes the rows of bound's type whose key is below bound's (or equal, when inclusive)
        /// and whose named columns hold the given values.
        /// </summary>
        void DeleteAll(object bound, bool inclusive, List<Tuple<string, object>> conditions);

        /// <summary>
        /// Empties every table.
        /// </summary>
        void Clear();
    }
}
