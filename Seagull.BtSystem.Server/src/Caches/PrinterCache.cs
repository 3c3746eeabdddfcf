using System;
using System.Runtime.CompilerServices;
using Seagull.BtSystem.DataAccess;

namespace Seagull.BtSystem.Server
{
    /// <summary>
    /// Ids of the Printers rows by printer, model, host, port, comment and computer; a printer not
    /// yet in the table is added.
    /// </summary>
    internal class PrinterCache
    {
        static readonly PrinterCache m_Instance = new PrinterCache();
        private readonly KeyedIdCache m_ids = new KeyedIdCache();

        public static PrinterCache Instance {
            get { return m_Instance; }
        }

        public void Clear() {
            m_ids.Clear();
        }

        // One lookup at a time: two logging threads would both add a row that is not yet there.
        [MethodImpl(MethodImplOptions.Synchronized)]
        public int FindId(string printer, string model, string host, string port, string comment, int serverId, EntityConnection connection) {
            string key = KeyedIdCache.MakeKey(printer, model, host, port, comment, serverId);
            int id;
            if (m_ids.TryGet(key, out id)) {
                return id;
            }
            PrintersEntity entity = EntityFactory.CreateEntity<PrintersEntity>(connection);
            entity.Name = printer ?? string.Empty;
            entity.Model = model ?? string.Empty;
            entity.Host = host ?? string.Empty;
            entity.Port = port ?? string.Empty;
            entity.Comment = comment ?? string.Empty;
            entity.ComputerId = serverId;
            bool bExisted;
            id = entity.SaveUnique(out bExisted);
            m_ids.Add(key, id);
            return id;
        }
    }
}
