using System;

namespace Xamarin.Data.Models
{
    public enum DataResultEnum
    {
        Success,
        DatabaseError
    }

    public class DbResult
    {
        public DataResultEnum Status { get; set; }

        public Exception Error { get; set; }
    }

    public class DbResult<T> : DbResult
    {
        public T Result { get; set; }
    }
}
