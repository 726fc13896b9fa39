/*
 * Carries a DbGuid string and an optional UltimaSincronizacao timestamp, both freely settable.
 */
using System;

namespace Consumer.Services.Connect
{
    public class ConnectViewModel
    {
        public string DbGuid 
        { 
            get; 
            set;
        }
        /// <summary>
        /// Defaults to null until assigned.
        /// </summary>
        public DateTime? UltimaSincronizacao 
        {
            get; 
            set;
        }
    }
}
