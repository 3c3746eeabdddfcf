using System;

namespace Seagull.BtSystem.Server
{
    /// <summary>
    /// Remote SystemData interface of the data service (no member is called yet).
    /// </summary>
    public class SystemData : MarshalByRefObject, ISystemData
    {
    }
}
