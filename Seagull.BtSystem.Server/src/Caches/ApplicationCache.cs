using System;
using System.Runtime.CompilerServices;
using Seagull.BtSystem.DataAccess;

namespace Seagull.BtSystem.Server
{
    /// <summary>
    /// Ids of the Applications rows by name and version; a version not yet in the table is added.
    /// </summary>
    internal class ApplicationCache
    {
        static readonly ApplicationCache m_Instance = new ApplicationCache();
        private readonly KeyedIdCache m_ids = new KeyedIdCache();

        public static ApplicationCache Instance {
            get { return m_Instance; }
        }

        public void Clear() {
            m_ids.Clear();
        }

        // One lookup at a time: two logging threads would both add a row that is not yet there.
        [MethodImpl(MethodImplOptions.Synchronized)]
        public int FindId(string name, string version, int versionId, int major, int minor, int build, EntityConnection connection) {
            string key = KeyedIdCache.MakeKey(name, version, versionId, major, minor, build);
            int id;
            if (m_ids.TryGet(key, out id)) {
                return id;
            }
            ApplicationsEntity entity = EntityFactory.CreateEntity<ApplicationsEntity>(connection);
            entity.Name = name ?? string.Empty;
            entity.Version = version ?? string.Empty;
            entity.VersionId = versionId;
            entity.VersionMajor = major;
            entity.VersionMinor = minor;
            entity.VersionBuild = build;
            bool bExisted;
            id = entity.SaveUnique(out bExisted);
            m_ids.Add(key, id);
            return id;
        }
    }
}
