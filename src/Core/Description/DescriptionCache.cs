/*
 * Process-wide store of parsed descriptions keyed by device type, and for services also by service
 * index, so the same text need not be parsed twice. AddDescription parses the content once and
 * keeps the first entry for each key, ignoring later ones. GetDescription returns a cached entry
 * or null. Reads are gated by UseCache, which starts false, while inserts happen whether it is on
 * or not.
 */
using System.Collections.Generic;

namespace TORVIMEX.Core.Description
{
    public class DescriptionCache
    {
        private DescriptionCache()
        {
        }

        public static DescriptionCache GetInstance
        {
            get
            {
                // The lock ensures that only one instance is created when several threads ask for
                // it at once.
                lock (MyLock)
                {
                    if (MyInstance == null)
                    {
                        MyInstance = new DescriptionCache();
                    }
                }
                return (MyInstance);
            }
        }

        public bool UseCache
        {
            get
            {
                return (MyUseCache);
            }
            set
            {
                MyUseCache = value;
            }
        }

        /// <summary>
        /// Service descriptions are nested two levels deep: first by device type, then by service
        /// index.
        /// </summary>
        Dictionary<string, Dictionary<int, ServiceDescription>> MyServiceCache = new Dictionary<string, Dictionary<int, ServiceDescription>>();
        Dictionary<string, DeviceDescription> MyDeviceCache = new Dictionary<string, DeviceDescription>();
        Dictionary<string, RootDescription> MyRootDescriptionCache = new Dictionary<string, RootDescription>();

        bool MyUseCache;

        /// <summary>
        /// Null means "not cached" in every case: caching off, no device type, an unknown key, or a
        /// type with no branch. For services, both the device type and the service index must be
        /// present.
        /// </summary>
        public Description GetDescription(int serviceIndex, Description.DescriptionTypes type, string deviceType)
        {
            if (!UseCache)
            {
                return null;
            }
            if (deviceType == null)
            {
                return null;
            }
            if (type == Description.DescriptionTypes.DeviceDescription)
            {
                if (MyDeviceCache.ContainsKey(deviceType))
                {
                    return MyDeviceCache[deviceType];
                }
            }
            else if (type == Description.DescriptionTypes.ServiceDescription)
            {
                if (MyServiceCache.ContainsKey(deviceType) && MyServiceCache[deviceType].ContainsKey(serviceIndex))
                {
                    return (MyServiceCache[deviceType][serviceIndex]);
                }
            }
            else if (type == Description.DescriptionTypes.RootDescription)
            {
                if (MyRootDescriptionCache.ContainsKey(deviceType))
                {
                    return MyRootDescriptionCache[deviceType];
                }
            }
            return (null);
        }

        /// <summary>
        /// Content is parsed before insertion, so a parse error propagates and stores nothing for
        /// that key. A new, empty per-device service map may already have been added by then,
        /// though. A key that is already present keeps its old entry, and the new content is not
        /// parsed.
        /// </summary>
        public void AddDescription( Description.DescriptionTypes type, int serviceIndex, string deviceType, string content)
        {
            if (type == Description.DescriptionTypes.DeviceDescription)
            {
                if (!MyDeviceCache.ContainsKey(deviceType))
                {
                    MyDeviceCache.Add(deviceType, DeviceDescription.FromString(content));
                }
            }
            else
                if (type == Description.DescriptionTypes.ServiceDescription)
            {
                if (!MyServiceCache.ContainsKey(deviceType))
                {
                    MyServiceCache.Add(deviceType, new Dictionary<int, ServiceDescription>());
                }
                if (!MyServiceCache[deviceType].ContainsKey(serviceIndex))
                {
                    MyServiceCache[deviceType].Add(serviceIndex, (ServiceDescription)ServiceDescription.MakeDescription(content, serviceIndex));
                }
            }
            else
                if (type == Description.DescriptionTypes.RootDescription)
            {
                if (!MyRootDescriptionCache.ContainsKey(deviceType))
                {
                    MyRootDescriptionCache.Add(deviceType, (RootDescription)RootDescription.FromString(content));
                }
            }
        }

        private static DescriptionCache MyInstance = null;
        private static object MyLock = new object();
    }
}
