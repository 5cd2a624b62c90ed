using System;

namespace EvraRen.ExampleBrowser
{
    ///<summary>
    /// Example Browser Exception 
    ///</summary>
    public class ExampleBrowserException : System.Exception
    {
        /// <summary>
        /// Example Browser Exception 
        /// </summary>
        public ExampleBrowserException()
        {
        }

        /// <summary>
        /// Example Browser Exception with message 
        /// </summary>
        public ExampleBrowserException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Example Browser Exception with message and inner
        /// </summary>
        /// <param name="inner">Excepiton to include</param>
        public ExampleBrowserException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }

    /// <summary>
    /// Remote browser specific exception
    /// </summary>
    public class ExampleRemoteBrowserException : ExampleBrowserException
    {

        /// <summary>
        /// Remote browser specific exception
        /// </summary>
        public ExampleRemoteBrowserException()
        { }

        /// <summary>
        /// Remote browser specific exception
        /// </summary>
        public ExampleRemoteBrowserException(string message)
            : base(message)
        { }

        /// <summary>
        /// Remote browser specific exception
        /// </summary>
        ///<param name="message">Additional meassage</param>
        /// <param name="inner">Excepiton to include</param>
        public ExampleRemoteBrowserException(string message, Exception inner)
            : base(message, inner)
        { }
    }

    /// <summary>
    /// Local browser specific exception
    /// </summary>
    public class ExampleLocalBrowserException : ExampleBrowserException
    {
        /// <summary>
        /// Local browser specific exception
        /// </summary>
        public ExampleLocalBrowserException()
        { }

        /// <summary>
        /// Local browser specific exception
        /// </summary>
        /// <param name="message">Additional meassage</param>
        public ExampleLocalBrowserException(string message)
            : base(message)
        { }

        /// <summary>
        /// Local browser specific exception
        /// </summary>
        /// <param name="message">Additional meassage</param>
        /// <param name="inner">Excepiton to include</param>
        public ExampleLocalBrowserException(string message, Exception inner)
            : base(message, inner)
        { }
    }
}
