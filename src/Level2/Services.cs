namespace TORVIMEX.Level2
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    using TORVIMEX.Core.Exception;

    /// <summary>
    /// This class enumerates all services of a device.
    /// </summary>
    internal class Services : IServices, IEnumerable
    {
        /// <summary>
        /// Service list for enumeration.
        /// </summary>
        private Dictionary<string, Service> ServiceList;

        /// <summary>
        /// Initializes a new instance of the <see cref="Services"/> class.
        /// </summary>
        /// <param name="services">The services.</param>
        internal Services(Dictionary<string, Service> services)
        {
            this.ServiceList = services;
        }

        /// <summary>
        /// Gets the <see cref="TORVIMEX.Level2.IService"/> with the specified service id.
        /// </summary>
        public IService this[string bstrServiceId]
        {
            get
            {
                try
                {
                    return this.ServiceList[bstrServiceId];
                }
                catch (Exception)
                {
                    throw new TORVIMEXException("");
                }
            }
        }

        /// <summary>
        /// Gets the enumerator for enumeration of childs
        /// </summary>
        /// <returns>IEnumerator of IService</returns>
        public IEnumerator GetEnumerator()
        {
            return this.ServiceList.Values.GetEnumerator();
        }


        /// <summary>
        /// Number of services
        /// </summary>
        public int Count
        {
            get
            {
                return this.ServiceList.Count;
            }
        }
    }
}
