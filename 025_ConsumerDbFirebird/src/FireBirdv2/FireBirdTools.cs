/*
 * Plain data holders describing a Firebird server setup. They cover the install location and name,
 * service status flags, an environment bundling instance, settings and status, and a connection
 * string paired with its environment.
 */
using System;
using Consumer.CommonObjects.Logging;

namespace Consumer.Db.Firebird.FireBirdv2
{
    public class ServerConfigInfo
    {
        public string PathServer { get; set; }
        public string ServerName { get; set; }
    }

    public class FbServiceStatus
    {
        public bool IsFirebirdServerAlready { get; set; }
        public bool IsFirebirdServiceExistis { get; set; }
        public bool IsFirebirdServiceRuning { get; set; }
    }

    public class FbEnvironment
    {
        public FbInstance Instance { get; set; }
        public FbSettings Settings { get; set; }
        public FbServiceStatus Status { get; set; }

        public FbEnvironment()
        {
            Status = new FbServiceStatus();
        }

        /// <summary>
        /// MemberwiseClone is shallow: the copy shares the same Instance, Settings and Status
        /// objects, so changing a status flag on one shows on the other.
        /// </summary>
        public FbEnvironment Clone()
        {
            return (FbEnvironment)this.MemberwiseClone();
        }
    }

    public class FbConnectionInfo
    {
        public FbEnvironment Environment { get; set; }
        public string ConnectionString { get; set; }
    }
}
