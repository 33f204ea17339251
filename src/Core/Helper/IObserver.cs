namespace TORVIMEX.Core.Helper
{
    /// <summary>
    ///     represents an interface for all observer classes
    /// </summary>
    public interface IObserver
    {
        /// <summary>
        ///     generic method for receiving updates from 'observed' objects
        /// </summary>
        /// <param name="args">generic hash array for passing information</param>
        /// <param name="bytes">any object to pass information to the observer</param>
        void Update(string[] args, byte[] bytes);
    }
}
