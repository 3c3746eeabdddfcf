using System;
using Seagull.BtSystem.Support;
using Xunit;

namespace Seagull.BtSystem.Server.Tests
{
    [Collection("Service")]
    public class LogTests
    {
        private readonly ServiceFixture m_service;

        public LogTests(ServiceFixture service)
        {
            m_service = service;
        }

        [Fact]
        public void EachSecurityEventIsOneRow()
        {
            Seagull.BtSystem.Interface.ISecurityLog log = m_service.Services().GetSecurityLog();
            // Application 77 keeps these rows apart from other tests sharing the database.
            log.LogSecurityEvent(SecurityEvent.Allowed, 5, 77, "alice", false, false, null, null);
            log.LogSecurityEvent(SecurityEvent.Denied, 6, 77, "alice", true, false, "bob", null);
            // Logging is queued, so rows appear only after the queues drain.
            m_service.WaitForQueues();
            Assert.Equal(2, Convert.ToInt32(m_service.Scalar("SELECT COUNT(*) FROM [dbo].[ScSecurityEvents] WHERE [Application] = 77")));
            // The override user and the event type are stored as ids into Users and
            // StringResources, so both are checked through joins.
            Assert.Equal("bob", m_service.Scalar(
                "SELECT u.[Name] FROM [dbo].[ScSecurityEvents] e JOIN [dbo].[Users] u ON u.[UserID] = e.[LoginOverrideID] WHERE e.[Application] = 77 AND e.[Permission] = 6"));
            Assert.Equal("Denied", m_service.Scalar(
                "SELECT s.[Name] FROM [dbo].[ScSecurityEvents] e JOIN [dbo].[StringResources] s ON s.[StringID] = e.[EventTypeID] WHERE e.[Application] = 77 AND e.[Permission] = 6"));
        }

        [Fact]
        public void MessageIsStoredWithItsStrings()
        {
            PmtMessage message = new PmtMessage();
            message.Application = "Log test";
            message.Id = 4242;
            message.Severity = "Warning";
            message.Text = "The label stock is low";
            message.Type = "Printing";
            message.MessageResponse = "OK";
            m_service.Services().GetMessageLog().LogMessage(message);
            m_service.WaitForQueues();
            // Message text and severity are stored as ids into string tables rather than inline.
            // The message Id lands in Number.
            Assert.Equal("The label stock is low", m_service.Scalar(
                "SELECT s.[String] FROM [dbo].[MessageLog] m JOIN [dbo].[MessageStrings] s ON s.[MessageStringID] = m.[MessageStringID] WHERE m.[Number] = 4242"));
            Assert.Equal("Warning", m_service.Scalar(
                "SELECT r.[Name] FROM [dbo].[MessageLog] m JOIN [dbo].[StringResources] r ON r.[StringID] = m.[SeverityStringID] WHERE m.[Number] = 4242"));
        }
    }
}
