namespace Alvorio.Data
{
    /// <summary>
    /// A typed value for one parameter of a query (BasicDB: ExecuteDataView("… where SoftWare=@SoftWare",
    /// new P&lt;string&gt;(DQInfo))). Values are bound to the query's @names in the order the names
    /// first appear in the text.
    /// </summary>
    public interface IP
    {
        object Value { get; }
    }

    public class P<T> : IP
    {
        public P(T value)
        {
            Value = value;
        }

        public T Value { get; private set; }

        object IP.Value
        {
            get { return Value; }
        }
    }
}
