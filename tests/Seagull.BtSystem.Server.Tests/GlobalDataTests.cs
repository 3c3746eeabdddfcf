using System;
using System.Collections.Generic;
using System.Text;
using Xunit;

namespace Seagull.BtSystem.Server.Tests
{
    /// <summary>
    /// Classes in the "Service" collection share one running service and database, and xUnit runs
    /// them one at a time. Each test therefore uses its own field names, since Create refuses a
    /// name that already exists.
    /// </summary>
    [Collection("Service")]
    public class GlobalDataTests
    {
        private readonly ServiceFixture m_service;

        public GlobalDataTests(ServiceFixture service)
        {
            m_service = service;
        }

        /// <summary>
        /// The blob holds the UTF-8 bytes of the value.
        /// </summary>
        private static GlobalDataInfo Field(string name, string value)
        {
            GlobalDataInfo info = new GlobalDataInfo();
            info.Name = name;
            info.Blob = Encoding.UTF8.GetBytes(value);
            return info;
        }

        /// <summary>
        /// The field is looked up by name, with Guid.Empty as the id. A missing blob returns null
        /// text, and result tells why.
        /// </summary>
        private static string Read(IBtGlobalData data, string name, out EBtGlobalDataResult result)
        {
            int version, dataSourceType;
            DateTime written;
            byte[] blob;
            result = data.Read(name, Guid.Empty, out version, out dataSourceType, out written, out blob);
            return blob == null ? null : Encoding.UTF8.GetString(blob);
        }

        [Fact]
        public void FieldIsCreatedReadUpdatedLockedAndMovedToAFolder()
        {
            IBtGlobalData data = m_service.Services().GetBtGlobalData();
            EBtGlobalDataResult result;
            Assert.Equal(EBtGlobalDataResult.Success, data.Create(Field("Counter", "1")));
            Assert.Equal("1", Read(data, "Counter", out result));
            Assert.Equal(EBtGlobalDataResult.Success, result);

            Assert.Equal(EBtGlobalDataResult.Success, data.Update(Field("Counter", "2"), false, 100, 0, 0));
            Assert.Equal("2", Read(data, "Counter", out result));

            // While 100 holds the lock, a lock by 200 returns NoOp rather than an error. Only
            // after 100 unlocks can 200 take it.
            Assert.Equal(EBtGlobalDataResult.Success, data.Lock("Counter", Guid.Empty, 100, true, false));
            Assert.Equal(EBtGlobalDataResult.NoOp, data.Lock("Counter", Guid.Empty, 200, true, false));
            Assert.Equal(EBtGlobalDataResult.Success, data.Lock("Counter", Guid.Empty, 100, false, false));
            Assert.Equal(EBtGlobalDataResult.Success, data.Lock("Counter", Guid.Empty, 200, true, false));
            Assert.Equal(EBtGlobalDataResult.Success, data.Lock("Counter", Guid.Empty, 200, false, false));

            // The folder is created first. The moved field's Path then equals the folder path, and
            // the folder is listed.
            Assert.Equal(EBtGlobalDataResult.Success, data.CreatePath("Plant/Line1"));
            Assert.Equal(EBtGlobalDataResult.Success, data.MoveToFolder("Counter", Guid.Empty, "Plant/Line1"));
            List<GlobalDataInfo> fields = new List<GlobalDataInfo>();
            data.ListFields(ref fields);
            GlobalDataInfo moved = fields.Find(f => f.Name == "Counter");
            Assert.Equal("Plant/Line1", moved.Path);
            List<string> folders = new List<string>();
            data.ListFolders(ref folders);
            Assert.Contains("Plant/Line1", folders);

            List<GlobalDataInfo> loaded = new List<GlobalDataInfo>();
            // LoadAllFieldData returns a positive count, and the blobs carry the updated value,
            // not the first one.
            Assert.True(data.LoadAllFieldData(ref loaded) > 0);
            Assert.Equal("2", Encoding.UTF8.GetString(loaded.Find(f => f.Name == "Counter").Blob));
        }

        [Fact]
        public void SecondCreateOfANameAndReadOfAMissingFieldFail()
        {
            IBtGlobalData data = m_service.Services().GetBtGlobalData();
            Assert.Equal(EBtGlobalDataResult.Success, data.Create(Field("Twice", "a")));
            // A second Create with an existing name returns FieldExists and does not overwrite it.
            Assert.Equal(EBtGlobalDataResult.FieldExists, data.Create(Field("Twice", "b")));
            EBtGlobalDataResult result;
            Read(data, "NoSuchField", out result);
            Assert.Equal(EBtGlobalDataResult.FieldDoesNotExist, result);
            // A GlobalDataInfo with no name set is a ParameterError.
            Assert.Equal(EBtGlobalDataResult.ParameterError, data.Create(new GlobalDataInfo()));
        }

        [Fact]
        public void FieldNamedOnlyByItsIdIsLockedAndDeleted()
        {
            IBtGlobalData data = m_service.Services().GetBtGlobalData();
            Assert.Equal(EBtGlobalDataResult.Success, data.Create(Field("ById", "1")));
            List<GlobalDataInfo> fields = new List<GlobalDataInfo>();
            data.ListFields(ref fields);
            Guid id = fields.Find(f => f.Name == "ById").Id;

            // With a null name, the Guid alone selects the field for Lock and Delete.
            Assert.Equal(EBtGlobalDataResult.Success, data.Lock(null, id, 300, true, false));
            Assert.Equal(EBtGlobalDataResult.Success, data.Lock(null, id, 300, false, false));
            Assert.Equal(EBtGlobalDataResult.Success, data.Delete(id, null));
            fields.Clear();
            data.ListFields(ref fields);
            Assert.DoesNotContain(fields, f => f.Name == "ById");
        }
    }
}
