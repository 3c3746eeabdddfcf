using System;

namespace Seagull.BtSystem.Server
{
    /// <summary>
    /// Remote Query interface of the data service (no member is called yet).
    /// </summary>
    public class Query : MarshalByRefObject, IQuery
    {
    }
}
