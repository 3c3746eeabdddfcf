-- The system database: every table the data access library's entities map, the tables, functions
-- and stored procedures that the data service calls, and the seed rows. T-SQL for SQL Server,
-- run one batch per GO (the database wizard's CreateDBSqlFile); $(dbname) names the database.
CREATE DATABASE [$(dbname)]
GO
USE [$(dbname)]
GO
CREATE TABLE [dbo].[Applications] (
    [ApplicationID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Name] nvarchar(260) NULL,
    [Version] nvarchar(260) NULL,
    [VersionBuild] int NULL,
    [VersionId] int NULL,
    [VersionMajor] int NULL,
    [VersionMinor] int NULL
)
GO
CREATE TABLE [dbo].[BtFormatFileNames] (
    [FileNameID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Name] nvarchar(260) NULL,
    [SecondaryKey] varbinary(20) NULL
)
GO
CREATE INDEX [IX_BtFormatFileNames_SecondaryKey] ON [dbo].[BtFormatFileNames] ([SecondaryKey])
GO
CREATE TABLE [dbo].[BtFormats] (
    [FormatID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [BaseFileNameID] int NULL,
    [FileNameID] int NULL
)
GO
CREATE TABLE [dbo].[BtGlobalData] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Name] nvarchar(150) NULL,
    [DataGuid] uniqueidentifier NULL,
    [IsLocked] bit NULL,
    [LockHost] nvarchar(150) NULL,
    [LockPID] int NULL,
    [LockTimeUTC] datetime NULL,
    [WriteTimeUTC] datetime NULL,
    [Blob] varbinary(max) NULL,
    [FormatVersion] int NULL,
    [DataSourceType] int NULL,
    [ParentFolderId] int NULL
)
GO
CREATE UNIQUE INDEX [UX_BtGlobalData_Name] ON [dbo].[BtGlobalData] ([Name])
GO
CREATE TABLE [dbo].[BtImageBlobs] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Blob] varbinary(max) NULL,
    [ModifiedUtc] bigint NULL,
    [SecondaryKey] varbinary(20) NULL,
    [Type] nvarchar(260) NULL
)
GO
CREATE INDEX [IX_BtImageBlobs_SecondaryKey] ON [dbo].[BtImageBlobs] ([SecondaryKey])
GO
CREATE TABLE [dbo].[BtJobStatus] (
    [JobStatusID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [ChangeDateTime] bigint NULL,
    [ChangeDaylightSavings] bit NULL,
    [JobStateID] int NULL,
    [PrinterStatusID] int NULL,
    [PrintJobID] int NULL,
    [TimeZone] int NULL,
    [UTC] bigint NULL
)
GO
CREATE TABLE [dbo].[BtLabelTemplateNames] (
    [TemplateNameID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Name] nvarchar(260) NULL
)
GO
CREATE TABLE [dbo].[BtLicenseServerCheck] (
    [LicenseServerID] int NOT NULL,
    [PrintJobID] int NOT NULL,
    [AsyncCheck] bit NULL,
    [CheckResultID] int NULL,
    [CheckTypeReasonStringID] int NULL,
    [Retries] int NULL,
    [Timout] int NULL,
    CONSTRAINT [PK_BtLicenseServerCheck] PRIMARY KEY ([LicenseServerID], [PrintJobID])
)
GO
CREATE TABLE [dbo].[BtObjectChecksums] (
    [ChecksumID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [FormatID] int NULL,
    [ObjectNameID] int NULL,
    [ObjectTypeStringID] int NULL,
    [Value] int NULL
)
GO
CREATE TABLE [dbo].[BtObjectNames] (
    [ObjectNameID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Name] nvarchar(260) NULL,
    [SecondaryKey] varbinary(20) NULL
)
GO
CREATE INDEX [IX_BtObjectNames_SecondaryKey] ON [dbo].[BtObjectNames] ([SecondaryKey])
GO
CREATE TABLE [dbo].[BtObjectProperties] (
    [ObjectPropertyID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [ObjectID] int NULL,
    [ObjectNameID] int NULL,
    [ObjectPropertyValueID] int NULL
)
GO
CREATE TABLE [dbo].[BtObjectPropertyValues] (
    [ObjectPropertyValueID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [SecondaryKey] varbinary(20) NULL,
    [String] nvarchar(max) NULL
)
GO
CREATE INDEX [IX_BtObjectPropertyValues_SecondaryKey] ON [dbo].[BtObjectPropertyValues] ([SecondaryKey])
GO
CREATE TABLE [dbo].[BtObjects] (
    [ObjectID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [ImageKey] varbinary(max) NULL,
    [ObjectNameID] int NULL,
    [ObjectParentTypeStringID] int NULL,
    [ObjectTypeStringID] int NULL,
    [PageTemplateID] int NULL,
    [PrintedLabelID] int NULL
)
GO
CREATE TABLE [dbo].[BtOutputFileNames] (
    [FileNameID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Name] nvarchar(260) NULL,
    [SecondaryKey] varbinary(20) NULL
)
GO
CREATE INDEX [IX_BtOutputFileNames_SecondaryKey] ON [dbo].[BtOutputFileNames] ([SecondaryKey])
GO
CREATE TABLE [dbo].[BtPageTemplates] (
    [PageTemplateID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [PrintJobID] int NULL,
    [PrintedPageNumber] int NULL,
    [IsBack] bit NULL
)
GO
CREATE TABLE [dbo].[BtPrintJobCommandLines] (
    [CommandLineID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [CommandLine] nvarchar(max) NULL,
    [SecondaryKey] varbinary(20) NULL
)
GO
CREATE INDEX [IX_BtPrintJobCommandLines_SecondaryKey] ON [dbo].[BtPrintJobCommandLines] ([SecondaryKey])
GO
CREATE TABLE [dbo].[BtPrintJobMessages] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [MessageEventID] int NULL,
    [PrintJobID] int NULL
)
GO
CREATE TABLE [dbo].[BtPrintJobOptions] (
    [OptionsID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [PrintJobID] int NULL,
    [AllowFormatCaching] bit NULL,
    [AllowGraphicCaching] bit NULL,
    [AllowSerialization] bit NULL,
    [AllowStaticGraphics] bit NULL,
    [AllowStaticObjects] bit NULL,
    [AllowVariableDataOptimization] bit NULL,
    [WarnWhenUsingTrueTypeFonts] bit NULL,
    [ActionID] int NULL,
    [DataItemName] nvarchar(max) NULL,
    [DataItemTypeID] int NULL,
    [IgnoreCase] bit NULL,
    [NumberLabels] int NULL,
    [OccurrenceID] int NULL,
    [AutoPrintAgain] bit NULL,
    [EnablePrinterCodeModifier] bit NULL,
    [EnablePrompting] bit NULL,
    [LogPrintJob] bit NULL,
    [PrintToFile] bit NULL,
    [PrintOnBothSides] bit NULL,
    [RefreshDatabases] bit NULL,
    [ShowPrinterCode] bit NULL,
    [PrintToFilenameID] int NULL,
    [BoxesID] int NULL,
    [EllipsesID] int NULL,
    [LinesID] int NULL,
    [TrueTypeTextID] int NULL,
    [Unsupported1DBarCodesID] int NULL,
    [Unsupported2DBarCodesID] int NULL
)
GO
CREATE TABLE [dbo].[BtPrintJobs] (
    [PrintJobID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [GUID] uniqueidentifier NULL,
    [PrinterID] int NULL,
    [FormatID] int NULL,
    [FormatBlobUsed] bit NULL,
    [FormatFileNameID] int NULL,
    [BaseFormatFileNameID] int NULL,
    [PrintJobParentID] int NULL,
    [ErrorOccurred] bit NULL,
    [TotalPages] int NULL,
    [TotalPagesPrinted] int NULL,
    [CurrentJobStatusID] int NULL,
    [CurrentJobStateID] int NULL,
    [ApplicationID] int NULL,
    [ServerID] int NULL,
    [CommandLineID] int NULL,
    [NameID] int NULL,
    [UserID] int NULL,
    [SpoolerID] int NULL,
    [IdenticalCopies] int NULL,
    [SerializedCopies] int NULL,
    [TotalLabels] int NULL,
    [LabelWidth] int NULL,
    [LabelHeight] int NULL,
    [LabelRows] int NULL,
    [LabelColumns] int NULL,
    [CommandGuid] uniqueidentifier NULL,
    [CreatedDateTime] bigint NULL,
    [CreatedUTC] bigint NULL
)
GO
CREATE TABLE [dbo].[BtPrintedLabelImages] (
    [LabelImageID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [ImageBlob] varbinary(max) NULL,
    [ImageType] nvarchar(260) NULL,
    [PrintedLabelID] int NULL
)
GO
CREATE TABLE [dbo].[BtPrintedLabels] (
    [PrintedLabelID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [PrintJobID] int NULL,
    [PrintedPageNumber] int NULL,
    [LabelNumber] int NULL,
    [JobLabelNumber] int NULL,
    [TemplateNameID] int NULL,
    [IsBack] bit NULL,
    [IsBlank] bit NULL,
    [MediaHandlingAction] int NULL
)
GO
CREATE TABLE [dbo].[BtSubStringValues] (
    [SubStringValueID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [SecondaryKey] varbinary(20) NULL,
    [String] nvarchar(max) NULL
)
GO
CREATE INDEX [IX_BtSubStringValues_SecondaryKey] ON [dbo].[BtSubStringValues] ([SecondaryKey])
GO
CREATE TABLE [dbo].[BtSubStrings] (
    [SubStringID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [ObjectID] int NULL,
    [ShareNameID] int NULL,
    [StringNumber] int NULL,
    [SubStringValueID] int NULL,
    [TypeStringID] int NULL
)
GO
CREATE TABLE [dbo].[DsMaintenancePlans] (
    [PlanID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Categories] nvarchar(1024) NULL,
    [DeviceName] nvarchar(1024) NULL,
    [DoBackup] bit NULL,
    [DoPurge] bit NULL,
    [SerializeFiles] bit NULL,
    [OlderThan] int NULL,
    [OlderThanUnits] int NULL
)
GO
CREATE TABLE [dbo].[DsScheduledTasks] (
    [TaskID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Name] nvarchar(260) NULL,
    [PlanID] int NULL,
    [ScheduledDayOfWeek] int NULL,
    [Recurrence] int NULL,
    [ScheduledTimeOfDay] datetime NULL,
    [NextScheduledTime] datetime NULL,
    [LastAttemptedTime] datetime NULL,
    [LastAttemptPassed] bit NULL,
    [LastSuccessfulTime] datetime NULL,
    [ErrorMessage] nvarchar(max) NULL
)
GO
CREATE TABLE [dbo].[JobStates] (
    [JobStateID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Code] nvarchar(4) NULL,
    [Description] nvarchar(max) NULL,
    [ResourceName] nvarchar(260) NULL
)
GO
CREATE UNIQUE INDEX [UX_JobStates_Code] ON [dbo].[JobStates] ([Code])
GO
CREATE TABLE [dbo].[LsCheckResults] (
    [CheckResultID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Result] bit NULL
)
GO
CREATE TABLE [dbo].[LsLicenseServers] (
    [LicenseServerID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Address] nvarchar(260) NULL,
    [Port] nvarchar(20) NULL
)
GO
CREATE TABLE [dbo].[MessageLog] (
    [MessageEventID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [GUID] uniqueidentifier NULL,
    [ApplicationID] int NULL,
    [EventDateTime] bigint NULL,
    [InstanceId] int NULL,
    [InstanceGUID] uniqueidentifier NULL,
    [Number] int NULL,
    [ServerID] int NULL,
    [MessageStringID] int NULL,
    [UTC] bigint NULL,
    [SeverityStringID] int NULL,
    [CategoryStringID] int NULL,
    [ResponseStringID] int NULL
)
GO
CREATE TABLE [dbo].[MessageStrings] (
    [MessageStringID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [String] nvarchar(max) NULL,
    [SecondaryKey] varbinary(20) NULL
)
GO
CREATE INDEX [IX_MessageStrings_SecondaryKey] ON [dbo].[MessageStrings] ([SecondaryKey])
GO
CREATE TABLE [dbo].[PmInvAttributeStrings] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [SecondaryKey] varbinary(20) NULL,
    [Text] nvarchar(max) NULL
)
GO
CREATE INDEX [IX_PmInvAttributeStrings_SecondaryKey] ON [dbo].[PmInvAttributeStrings] ([SecondaryKey])
GO
CREATE TABLE [dbo].[PmInvEventAttributes] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [EventId] int NULL,
    [NameId] int NULL,
    [ValueId] int NULL
)
GO
CREATE TABLE [dbo].[PmInvEvents] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [ApplicationId] int NULL,
    [CategoryId] int NULL,
    [CategoryStringID] int NULL,
    [ComputerId] int NULL,
    [DateTime] bigint NULL,
    [DateTimeDaylightSavings] bit NULL,
    [DescriptionId] int NULL,
    [EventId] int NULL,
    [Guid] uniqueidentifier NULL,
    [InstanceGuid] uniqueidentifier NULL,
    [InstanceId] int NULL,
    [ItemId] int NULL,
    [MessageStringId] int NULL,
    [NotesId] int NULL,
    [PartNumberId] int NULL,
    [QuantityDelta] int NULL,
    [SeverityStringID] int NULL,
    [TimeZone] int NULL,
    [TotalQuantity] int NULL,
    [TypeId] int NULL,
    [UserId] int NULL,
    [UTC] bigint NULL
)
GO
CREATE TABLE [dbo].[PmInvItemAttributes] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [ItemId] int NULL,
    [Name] nvarchar(260) NULL,
    [Value] nvarchar(max) NULL
)
GO
CREATE TABLE [dbo].[PmInvItemStrings] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [SecondaryKey] varbinary(20) NULL,
    [Text] nvarchar(max) NULL
)
GO
CREATE INDEX [IX_PmInvItemStrings_SecondaryKey] ON [dbo].[PmInvItemStrings] ([SecondaryKey])
GO
CREATE TABLE [dbo].[PmInvItems] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [CategoryId] int NULL,
    [DescriptionId] int NULL,
    [Guid] uniqueidentifier NULL,
    [NotesId] int NULL,
    [PartNumberId] int NULL,
    [TotalQuantity] int NULL,
    [TypeId] int NULL
)
GO
CREATE TABLE [dbo].[PmInvStrings] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [SecondaryKey] varbinary(20) NULL,
    [Text] nvarchar(max) NULL
)
GO
CREATE INDEX [IX_PmInvStrings_SecondaryKey] ON [dbo].[PmInvStrings] ([SecondaryKey])
GO
CREATE TABLE [dbo].[PmPrintJob] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Client] nvarchar(260) NULL,
    [ComputerId] int NULL,
    [CreatedDateTime] bigint NULL,
    [CreatedDaylightSavings] bit NULL,
    [CreatedTimeZone] int NULL,
    [CreatedUTC] bigint NULL,
    [CurrentStateId] int NULL,
    [CurrentStatusId] int NULL,
    [DataType] nvarchar(260) NULL,
    [Document] nvarchar(260) NULL,
    [Guid] uniqueidentifier NULL,
    [NotifyUser] nvarchar(260) NULL,
    [NumberOfErrors] int NULL,
    [NumberOfWarnings] int NULL,
    [PrintedPages] int NULL,
    [PrinterId] int NULL,
    [PrintProcessor] nvarchar(260) NULL,
    [SchedulePriority] int NULL,
    [ScheduleStartTime] bigint NULL,
    [ScheduleUntilTime] bigint NULL,
    [Size] int NULL,
    [SpoolerId] int NULL,
    [TotalPages] int NULL,
    [UserId] int NULL
)
GO
CREATE TABLE [dbo].[PmPrinterEvents] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [ApplicationId] int NULL,
    [CategoryStringID] int NULL,
    [ComputerId] int NULL,
    [DateTime] bigint NULL,
    [DateTimeDaylightSavings] bit NULL,
    [EventId] int NULL,
    [Guid] uniqueidentifier NULL,
    [InstanceGuid] uniqueidentifier NULL,
    [InstanceId] int NULL,
    [MessageId] int NULL,
    [PrinterId] int NULL,
    [PrinterStateId] int NULL,
    [PrintJobId] int NULL,
    [PrintJobStateId] int NULL,
    [SeverityStringID] int NULL,
    [TimeZone] int NULL,
    [UTC] bigint NULL
)
GO
CREATE TABLE [dbo].[PmStrings] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [SecondaryKey] varbinary(20) NULL,
    [Text] nvarchar(max) NULL
)
GO
CREATE INDEX [IX_PmStrings_SecondaryKey] ON [dbo].[PmStrings] ([SecondaryKey])
GO
CREATE TABLE [dbo].[PrinterStatus] (
    [PrinterStatusID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [SecondaryKey] varbinary(20) NULL,
    [Status] nvarchar(260) NULL
)
GO
CREATE INDEX [IX_PrinterStatus_SecondaryKey] ON [dbo].[PrinterStatus] ([SecondaryKey])
GO
CREATE TABLE [dbo].[Printers] (
    [PrinterID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Comment] nvarchar(260) NULL,
    [ComputerId] int NULL,
    [Host] nvarchar(260) NULL,
    [Model] nvarchar(260) NULL,
    [Name] nvarchar(260) NULL,
    [Port] nvarchar(260) NULL
)
GO
CREATE TABLE [dbo].[ScSecurityEvents] (
    [SecurityEventID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Application] int NULL,
    [Permission] int NULL,
    [EventTypeID] int NULL,
    [UserID] int NULL,
    [LoginOverrideID] int NULL,
    [DigitalSignatureID] int NULL,
    [ServerID] int NULL,
    [EventDateTime] bigint NULL,
    [EventUTC] bigint NULL
)
GO
CREATE TABLE [dbo].[Servers] (
    [ServerID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Domain] nvarchar(260) NULL,
    [Name] nvarchar(260) NULL,
    [Workgroup] nvarchar(260) NULL
)
GO
CREATE TABLE [dbo].[SystemData] (
    [DataID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [ModifiedTime] bigint NULL,
    [Name] nvarchar(260) NULL,
    [Value] varbinary(max) NULL
)
GO
CREATE TABLE [dbo].[Test] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Value] smallint NULL
)
GO
CREATE TABLE [dbo].[Users] (
    [UserID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Name] nvarchar(260) NULL,
    [SecondaryKey] varbinary(20) NULL
)
GO
CREATE INDEX [IX_Users_SecondaryKey] ON [dbo].[Users] ([SecondaryKey])
GO
-- Tables of the data service itself ---------------------------------------------------------------
CREATE TABLE [dbo].[BtPrintJobNames] (
    [NameID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Name] nvarchar(260) NULL,
    [SecondaryKey] varbinary(20) NULL
)
GO
CREATE INDEX [IX_BtPrintJobNames_SecondaryKey] ON [dbo].[BtPrintJobNames] ([SecondaryKey])
GO
-- The strings that the log tables point at (severities, categories, event types ...), by category.
CREATE TABLE [dbo].[StringResources] (
    [StringID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Category] int NOT NULL,
    [Name] nvarchar(256) NULL
)
GO
CREATE INDEX [IX_StringResources_Category_Name] ON [dbo].[StringResources] ([Category], [Name])
GO
CREATE TABLE [dbo].[BtGlobalDataFolders] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Name] nvarchar(262) NOT NULL,
    [ParentId] int NULL
)
GO
CREATE TABLE [dbo].[DsMaintenanceOwner] (
    [Id] int NOT NULL PRIMARY KEY,
    [PrimaryHost] nvarchar(1024) NULL,
    [LockerHost] nvarchar(1024) NULL,
    [Enabled] int NOT NULL DEFAULT 1,
    [Locked] int NOT NULL DEFAULT 0,
    [LockTimeUTC] datetime NULL,
    [HeartbeatTimeUTC] datetime NULL
)
GO
CREATE TABLE [dbo].[SpaceCategories] (
    [Category] nvarchar(50) NOT NULL,
    [TableName] nvarchar(128) NULL
)
GO
CREATE TABLE [dbo].[DbSchemaUpdates] (
    [Version] int NOT NULL PRIMARY KEY,
    [InstalledUTC] datetime NOT NULL DEFAULT GETUTCDATE()
)
GO
-- Seed rows -------------------------------------------------------------------------------------
INSERT INTO [dbo].[DbSchemaUpdates] ([Version]) VALUES (150)
INSERT INTO [dbo].[DsMaintenanceOwner] ([Id], [Enabled], [Locked]) VALUES (1, 1, 0)
INSERT INTO [dbo].[JobStates] ([Code], [Description], [ResourceName]) VALUES (N'CREA', N'Created', N'IDS_JOBSTATE_CREATED')
INSERT INTO [dbo].[JobStates] ([Code], [Description], [ResourceName]) VALUES (N'CANC', N'Cancelled', N'IDS_JOBSTATE_CANCELLED')
INSERT INTO [dbo].[JobStates] ([Code], [Description], [ResourceName]) VALUES (N'ERRO', N'Error', N'IDS_JOBSTATE_ERROR')
INSERT INTO [dbo].[JobStates] ([Code], [Description], [ResourceName]) VALUES (N'SENT', N'Sent', N'IDS_JOBSTATE_SENT')
INSERT INTO [dbo].[SpaceCategories] ([Category], [TableName]) VALUES (N'Documents', NULL)
INSERT INTO [dbo].[SpaceCategories] ([Category], [TableName]) VALUES (N'Librarian', NULL)
INSERT INTO [dbo].[SpaceCategories] ([Category], [TableName]) VALUES (N'LabelImages', N'BtPrintedLabelImages')
INSERT INTO [dbo].[SpaceCategories] ([Category], [TableName]) VALUES (N'LabelImages', N'BtImageBlobs')
INSERT INTO [dbo].[SpaceCategories] ([Category], [TableName]) VALUES (N'Maestro', N'PmPrintJob')
INSERT INTO [dbo].[SpaceCategories] ([Category], [TableName]) VALUES (N'Maestro', N'PmPrinterEvents')
INSERT INTO [dbo].[SpaceCategories] ([Category], [TableName]) VALUES (N'Maestro', N'PmInvEvents')
INSERT INTO [dbo].[SpaceCategories] ([Category], [TableName]) VALUES (N'Maestro', N'PmInvItems')
INSERT INTO [dbo].[SpaceCategories] ([Category], [TableName]) VALUES (N'Messages', N'MessageLog')
INSERT INTO [dbo].[SpaceCategories] ([Category], [TableName]) VALUES (N'Messages', N'MessageStrings')
INSERT INTO [dbo].[SpaceCategories] ([Category], [TableName]) VALUES (N'Messages', N'BtPrintJobMessages')
INSERT INTO [dbo].[SpaceCategories] ([Category], [TableName]) VALUES (N'TemplateData', N'BtPrintedLabels')
INSERT INTO [dbo].[SpaceCategories] ([Category], [TableName]) VALUES (N'TemplateData', N'BtPageTemplates')
INSERT INTO [dbo].[SpaceCategories] ([Category], [TableName]) VALUES (N'TemplateData', N'BtObjects')
INSERT INTO [dbo].[SpaceCategories] ([Category], [TableName]) VALUES (N'TemplateData', N'BtSubStrings')
INSERT INTO [dbo].[SpaceCategories] ([Category], [TableName]) VALUES (N'TemplateData', N'BtSubStringValues')
INSERT INTO [dbo].[SpaceCategories] ([Category], [TableName]) VALUES (N'TemplateData', N'BtObjectProperties')
INSERT INTO [dbo].[SpaceCategories] ([Category], [TableName]) VALUES (N'TemplateData', N'BtObjectPropertyValues')
INSERT INTO [dbo].[SpaceCategories] ([Category], [TableName]) VALUES (N'GlobalDataFields', N'BtGlobalData')
INSERT INTO [dbo].[SpaceCategories] ([Category], [TableName]) VALUES (N'GlobalDataFields', N'BtGlobalDataFolders')
GO
-- Schema version and space ----------------------------------------------------------------------
CREATE PROCEDURE [dbo].[SpGetDBVersion]
    @Version int OUTPUT,
    @DbDescription nvarchar(100) OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    SELECT @Version = MAX([Version]) FROM [dbo].[DbSchemaUpdates]
    SET @DbDescription = N'System database'
END
GO
CREATE PROCEDURE [dbo].[SpSeagullSpaceUsed]
AS
BEGIN
    SET NOCOUNT ON
    SELECT c.[Category] AS Category,
           CAST(ISNULL(SUM(ps.[used_page_count]), 0) AS bigint) * 8192 AS UsedBytes,
           CAST(ISNULL(SUM(ps.[reserved_page_count]), 0) AS bigint) * 8192 AS ReservedBytes
    FROM [dbo].[SpaceCategories] c
    LEFT JOIN sys.dm_db_partition_stats ps ON ps.[object_id] = OBJECT_ID(c.[TableName])
    GROUP BY c.[Category]
    SELECT CASE [type] WHEN 0 THEN N'Database' ELSE N'LogFile' END AS FileType,
           CAST(SUM([size]) AS bigint) * 8192 AS SizeBytes
    FROM sys.database_files
    GROUP BY [type]
END
GO
CREATE PROCEDURE [dbo].[SpHasDuplexLabels]
    @printJobId int,
    @hasDuplex int OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    SELECT @hasDuplex = COUNT(*) FROM [dbo].[BtPrintedLabels] WHERE [PrintJobID] = @printJobId AND [IsBack] = 1
END
GO
CREATE PROCEDURE [dbo].[SpGetBackupPath]
    @BackupPath nvarchar(300) OUTPUT,
    @returncode int OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    SET @BackupPath = NULL
    EXEC master.dbo.xp_instance_regread N'HKEY_LOCAL_MACHINE', N'Software\Microsoft\MSSQLServer\MSSQLServer', N'BackupDirectory', @BackupPath OUTPUT, 'no_output'
    SET @returncode = CASE WHEN @BackupPath IS NULL THEN 0 ELSE 1 END
END
GO
-- Maintenance owner: one row naming the primary host and the host holding the maintenance lock --
CREATE PROCEDURE [dbo].[SpDsAddMaintenancePrimary]
    @host nvarchar(1024),
    @success int OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    UPDATE [dbo].[DsMaintenanceOwner] SET [PrimaryHost] = @host WHERE [Id] = 1 AND ([PrimaryHost] IS NULL OR [PrimaryHost] = @host)
    SET @success = @@ROWCOUNT
END
GO
CREATE PROCEDURE [dbo].[SpDsBecomeMaintenancePrimary]
    @host nvarchar(1024) OUTPUT,
    @force int,
    @success int OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    UPDATE [dbo].[DsMaintenanceOwner] SET [PrimaryHost] = @host WHERE [Id] = 1 AND ([PrimaryHost] IS NULL OR [PrimaryHost] = @host OR @force = 1)
    SET @success = @@ROWCOUNT
    SELECT @host = [PrimaryHost] FROM [dbo].[DsMaintenanceOwner] WHERE [Id] = 1
END
GO
CREATE PROCEDURE [dbo].[SpDsEnableMaintenance]
    @enable int,
    @success int OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    UPDATE [dbo].[DsMaintenanceOwner] SET [Enabled] = @enable WHERE [Id] = 1
    SET @success = @@ROWCOUNT
END
GO
CREATE PROCEDURE [dbo].[SpDsGetMaintenanceInfo]
    @host nvarchar(1024) OUTPUT,
    @locker nvarchar(1024) OUTPUT,
    @enabled int OUTPUT,
    @locked int OUTPUT,
    @lockTimeUTC datetime OUTPUT,
    @heartbeatTimeUTC datetime OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    SELECT @host = [PrimaryHost], @locker = [LockerHost], @enabled = [Enabled], @locked = [Locked],
           @lockTimeUTC = [LockTimeUTC], @heartbeatTimeUTC = [HeartbeatTimeUTC]
    FROM [dbo].[DsMaintenanceOwner] WHERE [Id] = 1
END
GO
-- The lock is taken when it is free, held by the same host, forced, or its heartbeat is older than
-- ten minutes; otherwise @host returns the holder.
CREATE PROCEDURE [dbo].[SpDsLockMaintenance]
    @host nvarchar(1024) OUTPUT,
    @force int,
    @success int OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    UPDATE [dbo].[DsMaintenanceOwner]
    SET [Locked] = 1, [LockerHost] = @host, [LockTimeUTC] = GETUTCDATE(), [HeartbeatTimeUTC] = GETUTCDATE()
    WHERE [Id] = 1 AND ([Locked] = 0 OR [LockerHost] = @host OR @force = 1
                        OR [HeartbeatTimeUTC] < DATEADD(minute, -10, GETUTCDATE()))
    SET @success = @@ROWCOUNT
    IF @success = 0
        SELECT @host = [LockerHost] FROM [dbo].[DsMaintenanceOwner] WHERE [Id] = 1
END
GO
CREATE PROCEDURE [dbo].[SpDsUnlockMaintenance]
    @success int OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    UPDATE [dbo].[DsMaintenanceOwner] SET [Locked] = 0, [LockerHost] = NULL WHERE [Id] = 1
    SET @success = @@ROWCOUNT
END
GO
CREATE PROCEDURE [dbo].[SpDsUpdateMaintenanceHB]
    @success int OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    UPDATE [dbo].[DsMaintenanceOwner] SET [HeartbeatTimeUTC] = GETUTCDATE() WHERE [Id] = 1 AND [Locked] = 1
    SET @success = @@ROWCOUNT
END
GO
-- The server's clock; with @checkHeartbeat a lock whose heartbeat is older than ten minutes is released.
CREATE PROCEDURE [dbo].[SpDsGetMaintenanceTime]
    @checkHeartbeat int,
    @timeUTC datetime OUTPUT,
    @serverTime datetime OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    IF @checkHeartbeat = 1
        UPDATE [dbo].[DsMaintenanceOwner] SET [Locked] = 0, [LockerHost] = NULL
        WHERE [Id] = 1 AND [Locked] = 1 AND [HeartbeatTimeUTC] < DATEADD(minute, -10, GETUTCDATE())
    SET @timeUTC = GETUTCDATE()
    SET @serverTime = GETDATE()
END
GO
-- Maintenance: backup, deleting old records, purge. @result: 1 done, -1 error, -9 locked by @lockHost.
CREATE PROCEDURE [dbo].[SpBackupDatabase]
    @databaseName nvarchar(128),
    @deviceName nvarchar(1024),
    @bUseTape int,
    @bDifferential int,
    @useLock int = 0,
    @lockHost nvarchar(1024) = NULL OUTPUT,
    @result int OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @locked int
    SET @result = -1
    IF @useLock = 1
    BEGIN
        EXEC [dbo].[SpDsLockMaintenance] @host = @lockHost OUTPUT, @force = 0, @success = @locked OUTPUT
        IF @locked = 0
        BEGIN
            SET @result = -9
            RETURN
        END
    END
    BEGIN TRY
        IF @bUseTape = 1
            BACKUP DATABASE @databaseName TO TAPE = @deviceName
        ELSE IF @bDifferential = 1
            BACKUP DATABASE @databaseName TO DISK = @deviceName WITH DIFFERENTIAL
        ELSE
            BACKUP DATABASE @databaseName TO DISK = @deviceName WITH INIT
        SET @result = 1
    END TRY
    BEGIN CATCH
        SET @result = -1
    END CATCH
    IF @useLock = 1
        EXEC [dbo].[SpDsUnlockMaintenance] @success = @locked OUTPUT
END
GO
-- Deletes the logged rows older than @beforeTicks (UTC ticks) in the categories named in
-- @categories (BTMS, BTLI, BTLD, BTPJ, APMS, PMPR, PMIN, SCEV; ALLR or none: all of them).
CREATE PROCEDURE [dbo].[SpDeleteRecordsBefore]
    @beforeTicks bigint,
    @categories nvarchar(1024)
AS
BEGIN
    DECLARE @all int
    SET @all = CASE WHEN @categories IS NULL OR LEN(@categories) = 0 OR CHARINDEX(N'ALLR', @categories) > 0 THEN 1 ELSE 0 END
    IF @all = 1 OR CHARINDEX(N'BTLI', @categories) > 0 OR CHARINDEX(N'BTLD', @categories) > 0 OR CHARINDEX(N'BTPJ', @categories) > 0
        DELETE FROM [dbo].[BtPrintedLabelImages] WHERE [PrintedLabelID] IN
            (SELECT l.[PrintedLabelID] FROM [dbo].[BtPrintedLabels] l JOIN [dbo].[BtPrintJobs] j ON j.[PrintJobID] = l.[PrintJobID] WHERE j.[CreatedUTC] < @beforeTicks)
    IF @all = 1 OR CHARINDEX(N'BTLD', @categories) > 0 OR CHARINDEX(N'BTPJ', @categories) > 0
    BEGIN
        DELETE FROM [dbo].[BtSubStrings] WHERE [ObjectID] IN
            (SELECT o.[ObjectID] FROM [dbo].[BtObjects] o
             LEFT JOIN [dbo].[BtPrintedLabels] l ON l.[PrintedLabelID] = o.[PrintedLabelID]
             LEFT JOIN [dbo].[BtPageTemplates] p ON p.[PageTemplateID] = o.[PageTemplateID]
             JOIN [dbo].[BtPrintJobs] j ON j.[PrintJobID] = ISNULL(l.[PrintJobID], p.[PrintJobID])
             WHERE j.[CreatedUTC] < @beforeTicks)
        DELETE FROM [dbo].[BtObjectProperties] WHERE [ObjectID] IN
            (SELECT o.[ObjectID] FROM [dbo].[BtObjects] o
             LEFT JOIN [dbo].[BtPrintedLabels] l ON l.[PrintedLabelID] = o.[PrintedLabelID]
             LEFT JOIN [dbo].[BtPageTemplates] p ON p.[PageTemplateID] = o.[PageTemplateID]
             JOIN [dbo].[BtPrintJobs] j ON j.[PrintJobID] = ISNULL(l.[PrintJobID], p.[PrintJobID])
             WHERE j.[CreatedUTC] < @beforeTicks)
        DELETE FROM [dbo].[BtObjects] WHERE [ObjectID] IN
            (SELECT o.[ObjectID] FROM [dbo].[BtObjects] o
             LEFT JOIN [dbo].[BtPrintedLabels] l ON l.[PrintedLabelID] = o.[PrintedLabelID]
             LEFT JOIN [dbo].[BtPageTemplates] p ON p.[PageTemplateID] = o.[PageTemplateID]
             JOIN [dbo].[BtPrintJobs] j ON j.[PrintJobID] = ISNULL(l.[PrintJobID], p.[PrintJobID])
             WHERE j.[CreatedUTC] < @beforeTicks)
        DELETE FROM [dbo].[BtPrintedLabels] WHERE [PrintJobID] IN (SELECT [PrintJobID] FROM [dbo].[BtPrintJobs] WHERE [CreatedUTC] < @beforeTicks)
        DELETE FROM [dbo].[BtPageTemplates] WHERE [PrintJobID] IN (SELECT [PrintJobID] FROM [dbo].[BtPrintJobs] WHERE [CreatedUTC] < @beforeTicks)
    END
    IF @all = 1 OR CHARINDEX(N'BTMS', @categories) > 0 OR CHARINDEX(N'BTPJ', @categories) > 0
        DELETE FROM [dbo].[BtPrintJobMessages] WHERE [PrintJobID] IN (SELECT [PrintJobID] FROM [dbo].[BtPrintJobs] WHERE [CreatedUTC] < @beforeTicks)
    IF @all = 1 OR CHARINDEX(N'BTPJ', @categories) > 0
    BEGIN
        DELETE FROM [dbo].[BtPrintJobOptions] WHERE [PrintJobID] IN (SELECT [PrintJobID] FROM [dbo].[BtPrintJobs] WHERE [CreatedUTC] < @beforeTicks)
        DELETE FROM [dbo].[BtJobStatus] WHERE [PrintJobID] IN (SELECT [PrintJobID] FROM [dbo].[BtPrintJobs] WHERE [CreatedUTC] < @beforeTicks)
        DELETE FROM [dbo].[BtLicenseServerCheck] WHERE [PrintJobID] IN (SELECT [PrintJobID] FROM [dbo].[BtPrintJobs] WHERE [CreatedUTC] < @beforeTicks)
        DELETE FROM [dbo].[BtPrintJobs] WHERE [CreatedUTC] < @beforeTicks
    END
    IF @all = 1 OR CHARINDEX(N'BTMS', @categories) > 0 OR CHARINDEX(N'APMS', @categories) > 0
        DELETE FROM [dbo].[MessageLog] WHERE [UTC] < @beforeTicks
            AND [MessageEventID] NOT IN (SELECT [MessageEventID] FROM [dbo].[BtPrintJobMessages])
    IF @all = 1 OR CHARINDEX(N'PMPR', @categories) > 0
        DELETE FROM [dbo].[PmPrinterEvents] WHERE [UTC] < @beforeTicks
    IF @all = 1 OR CHARINDEX(N'PMIN', @categories) > 0
    BEGIN
        DELETE FROM [dbo].[PmInvEventAttributes] WHERE [EventId] IN (SELECT [Id] FROM [dbo].[PmInvEvents] WHERE [UTC] < @beforeTicks)
        DELETE FROM [dbo].[PmInvEvents] WHERE [UTC] < @beforeTicks
    END
    IF @all = 1 OR CHARINDEX(N'SCEV', @categories) > 0
        DELETE FROM [dbo].[ScSecurityEvents] WHERE [EventUTC] < @beforeTicks
END
GO
-- @pastUnits: 1 hours, 2 days, 3 weeks, 4 months.
CREATE PROCEDURE [dbo].[SpDeleteOlderRecords]
    @countInPast int,
    @pastUnits int,
    @categories nvarchar(1024),
    @useLock int = 0,
    @lockHost nvarchar(1024) = NULL OUTPUT,
    @result int OUTPUT
AS
BEGIN
    DECLARE @locked int, @cutoff datetime, @ticks bigint
    SET @result = -1
    IF @countInPast <= 0
        RETURN
    IF @useLock = 1
    BEGIN
        EXEC [dbo].[SpDsLockMaintenance] @host = @lockHost OUTPUT, @force = 0, @success = @locked OUTPUT
        IF @locked = 0
        BEGIN
            SET @result = -9
            RETURN
        END
    END
    SET @cutoff = CASE @pastUnits WHEN 1 THEN DATEADD(hour, -@countInPast, GETUTCDATE())
                                  WHEN 3 THEN DATEADD(week, -@countInPast, GETUTCDATE())
                                  WHEN 4 THEN DATEADD(month, -@countInPast, GETUTCDATE())
                                  ELSE DATEADD(day, -@countInPast, GETUTCDATE()) END
    SET @ticks = 621355968000000000 + CAST(DATEDIFF(second, '1970-01-01T00:00:00', @cutoff) AS bigint) * 10000000
    BEGIN TRY
        BEGIN TRANSACTION
        EXEC [dbo].[SpDeleteRecordsBefore] @beforeTicks = @ticks, @categories = @categories
        COMMIT TRANSACTION
        SET @result = 1
    END TRY
    BEGIN CATCH
        IF @@TRANCOUNT > 0
            ROLLBACK TRANSACTION
        SET @result = -1
    END CATCH
    IF @useLock = 1
        EXEC [dbo].[SpDsUnlockMaintenance] @success = @locked OUTPUT
END
GO
CREATE PROCEDURE [dbo].[SpPurgeDatabase]
    @useLock int = 0,
    @lockHost nvarchar(1024) = NULL OUTPUT,
    @result int OUTPUT
AS
BEGIN
    DECLARE @locked int
    SET @result = -1
    IF @useLock = 1
    BEGIN
        EXEC [dbo].[SpDsLockMaintenance] @host = @lockHost OUTPUT, @force = 0, @success = @locked OUTPUT
        IF @locked = 0
        BEGIN
            SET @result = -9
            RETURN
        END
    END
    BEGIN TRY
        BEGIN TRANSACTION
        EXEC [dbo].[SpDeleteRecordsBefore] @beforeTicks = 9223372036854775807, @categories = N'ALLR'
        COMMIT TRANSACTION
        SET @result = 1
    END TRY
    BEGIN CATCH
        IF @@TRANCOUNT > 0
            ROLLBACK TRANSACTION
        SET @result = -1
    END CATCH
    IF @useLock = 1
        EXEC [dbo].[SpDsUnlockMaintenance] @success = @locked OUTPUT
END
GO
-- A backup, then the old records deleted; the maintenance row's heartbeat records the completion,
-- so the rows affected are above zero only when both steps succeeded.
CREATE PROCEDURE [dbo].[SpBackupDeleteOlderRecords]
    @databaseName nvarchar(128),
    @deviceName nvarchar(1024),
    @bUseTape int,
    @bDifferential int,
    @countInPast int,
    @pastUnits int,
    @categories nvarchar(1024),
    @useLock int = 0,
    @lockHost nvarchar(1024) = NULL OUTPUT,
    @result int OUTPUT
AS
BEGIN
    DECLARE @locked int, @ignored nvarchar(1024)
    SET @result = -1
    IF @useLock = 1
    BEGIN
        EXEC [dbo].[SpDsLockMaintenance] @host = @lockHost OUTPUT, @force = 0, @success = @locked OUTPUT
        IF @locked = 0
        BEGIN
            SET @result = -9
            RETURN
        END
    END
    EXEC [dbo].[SpBackupDatabase] @databaseName, @deviceName, @bUseTape, @bDifferential, 0, @ignored OUTPUT, @result OUTPUT
    IF @result > 0
        EXEC [dbo].[SpDeleteOlderRecords] @countInPast, @pastUnits, @categories, 0, @ignored OUTPUT, @result OUTPUT
    IF @result > 0
        UPDATE [dbo].[DsMaintenanceOwner] SET [HeartbeatTimeUTC] = GETUTCDATE() WHERE [Id] = 1
    IF @useLock = 1
        EXEC [dbo].[SpDsUnlockMaintenance] @success = @locked OUTPUT
END
GO
-- Global data fields and their folders -----------------------------------------------------------
-- The folder path of a leaf folder ("A/B" joined by @pathDelimiter; '' at the top level).
CREATE FUNCTION [dbo].[udfGDFGetPathFromLeaf] (@leafId int, @pathDelimiter nvarchar(10))
RETURNS nvarchar(4000)
AS
BEGIN
    DECLARE @path nvarchar(4000), @id int, @name nvarchar(262)
    SET @path = N''
    SET @id = @leafId
    WHILE @id IS NOT NULL
    BEGIN
        SET @name = NULL
        SELECT @name = [Name], @id = [ParentId] FROM [dbo].[BtGlobalDataFolders] WHERE [Id] = @id
        IF @name IS NULL
            BREAK
        SET @path = CASE WHEN LEN(@path) = 0 THEN @name ELSE @name + @pathDelimiter + @path END
    END
    RETURN @path
END
GO
-- The folder a path names: its id, 0 for the top level, NULL when a part is missing.
CREATE FUNCTION [dbo].[udfGDFGetFolderFromPath] (@path nvarchar(4000), @pathDelimiter nvarchar(10))
RETURNS int
AS
BEGIN
    DECLARE @rest nvarchar(4000), @part nvarchar(262), @pos int, @parent int, @id int
    SET @rest = ISNULL(@path, N'') + @pathDelimiter
    SET @parent = 0
    WHILE LEN(@rest) > 0
    BEGIN
        SET @pos = CHARINDEX(@pathDelimiter, @rest)
        SET @part = SUBSTRING(@rest, 1, @pos - 1)
        SET @rest = SUBSTRING(@rest, @pos + LEN(@pathDelimiter), 4000)
        IF LEN(@part) > 0
        BEGIN
            SET @id = NULL
            SELECT @id = [Id] FROM [dbo].[BtGlobalDataFolders] WHERE [Name] = @part AND ISNULL([ParentId], 0) = @parent
            IF @id IS NULL
                RETURN NULL
            SET @parent = @id
        END
    END
    RETURN @parent
END
GO
-- Creates the folders of a path that do not exist; @leafFolderId is the last one (0 for none).
CREATE PROCEDURE [dbo].[SpGDFPathCreatePath]
    @path nvarchar(4000),
    @pathDelimiter nvarchar(10),
    @leafFolderId int OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @rest nvarchar(4000), @part nvarchar(262), @pos int, @parent int, @id int
    SET @rest = ISNULL(@path, N'') + @pathDelimiter
    SET @parent = 0
    WHILE LEN(@rest) > 0
    BEGIN
        SET @pos = CHARINDEX(@pathDelimiter, @rest)
        SET @part = SUBSTRING(@rest, 1, @pos - 1)
        SET @rest = SUBSTRING(@rest, @pos + LEN(@pathDelimiter), 4000)
        IF LEN(@part) > 0
        BEGIN
            SET @id = NULL
            SELECT @id = [Id] FROM [dbo].[BtGlobalDataFolders] WHERE [Name] = @part AND ISNULL([ParentId], 0) = @parent
            IF @id IS NULL
            BEGIN
                INSERT INTO [dbo].[BtGlobalDataFolders] ([Name], [ParentId]) VALUES (@part, NULLIF(@parent, 0))
                SET @id = SCOPE_IDENTITY()
            END
            SET @parent = @id
        END
    END
    SET @leafFolderId = @parent
END
GO
CREATE PROCEDURE [dbo].[SpGDFPathListAllPaths]
AS
BEGIN
    SET NOCOUNT ON
    SELECT [dbo].[udfGDFGetPathFromLeaf]([Id], N'/') AS Path FROM [dbo].[BtGlobalDataFolders] ORDER BY Path
END
GO
CREATE PROCEDURE [dbo].[SpGDFListInfo]
AS
BEGIN
    SET NOCOUNT ON
    SELECT [Name], [DataGuid], [dbo].[udfGDFGetPathFromLeaf]([ParentFolderId], N'/') AS Folder, [FormatVersion], [WriteTimeUTC]
    FROM [dbo].[BtGlobalData] ORDER BY [Name]
END
GO
-- @success: 1 created, 0 a field of that name or id exists.
CREATE PROCEDURE [dbo].[SpGDFCreate]
    @id uniqueidentifier = NULL,
    @name nvarchar(150),
    @newVersion int = 1,
    @newDataSourceType int,
    @newPath nvarchar(4000) = NULL,
    @newBlob varbinary(max) = NULL,
    @success int OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @folder int
    SET @success = 0
    IF EXISTS (SELECT * FROM [dbo].[BtGlobalData] WHERE [Name] = @name OR [DataGuid] = @id)
        RETURN
    SET @folder = 0
    IF LEN(ISNULL(@newPath, N'')) > 0
        EXEC [dbo].[SpGDFPathCreatePath] @path = @newPath, @pathDelimiter = N'/', @leafFolderId = @folder OUTPUT
    INSERT INTO [dbo].[BtGlobalData] ([Name], [DataGuid], [IsLocked], [LockPID], [WriteTimeUTC], [Blob], [FormatVersion], [DataSourceType], [ParentFolderId])
    VALUES (@name, ISNULL(@id, NEWID()), 0, 0, GETUTCDATE(), @newBlob, @newVersion, @newDataSourceType, NULLIF(@folder, 0))
    SET @success = 1
END
GO
CREATE PROCEDURE [dbo].[SpGDFCreateOrUpdate]
    @id uniqueidentifier = NULL,
    @name nvarchar(150),
    @newVersion int = NULL,
    @newDataSourceType int,
    @newPath nvarchar(4000) = NULL,
    @newBlob varbinary(max) = NULL,
    @success int OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @folder int
    IF NOT EXISTS (SELECT * FROM [dbo].[BtGlobalData] WHERE [Name] = @name OR [DataGuid] = @id)
    BEGIN
        SET @newVersion = ISNULL(@newVersion, 1)
        EXEC [dbo].[SpGDFCreate] @id, @name, @newVersion, @newDataSourceType, @newPath, @newBlob, @success OUTPUT
        RETURN
    END
    SET @folder = NULL
    IF LEN(ISNULL(@newPath, N'')) > 0
        EXEC [dbo].[SpGDFPathCreatePath] @path = @newPath, @pathDelimiter = N'/', @leafFolderId = @folder OUTPUT
    UPDATE [dbo].[BtGlobalData]
    SET [Blob] = ISNULL(@newBlob, [Blob]), [FormatVersion] = ISNULL(@newVersion, [FormatVersion]),
        [DataSourceType] = @newDataSourceType, [WriteTimeUTC] = GETUTCDATE(),
        [ParentFolderId] = CASE WHEN @folder IS NULL THEN [ParentFolderId] ELSE NULLIF(@folder, 0) END
    WHERE ([DataGuid] = @id OR (@id IS NULL AND [Name] = @name))
    SET @success = CASE WHEN @@ROWCOUNT > 0 THEN 1 ELSE 0 END
END
GO
-- @success: 1 updated, 0 no such field or (with @useLock) locked by another host and process,
-- which @host and @hostPID then name.
CREATE PROCEDURE [dbo].[SpGDFUpdate]
    @id uniqueidentifier = NULL,
    @name nvarchar(150),
    @useLock int,
    @numRetries int = 1,
    @sleepBetweenMsecs int = 0,
    @newVersion int = NULL,
    @newDataSourceType int,
    @newBlob varbinary(max) = NULL,
    @host nvarchar(150) OUTPUT,
    @hostPID int OUTPUT,
    @success int OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    SET @success = 0
    UPDATE [dbo].[BtGlobalData]
    SET [Blob] = ISNULL(@newBlob, [Blob]), [FormatVersion] = ISNULL(@newVersion, [FormatVersion]),
        [DataSourceType] = @newDataSourceType, [WriteTimeUTC] = GETUTCDATE()
    WHERE ([DataGuid] = @id OR (@id IS NULL AND [Name] = @name))
      AND (@useLock = 0 OR [IsLocked] = 0 OR ([LockHost] = @host AND [LockPID] = @hostPID))
    IF @@ROWCOUNT > 0
        SET @success = 1
    ELSE
        SELECT @host = [LockHost], @hostPID = [LockPID] FROM [dbo].[BtGlobalData]
        WHERE ([DataGuid] = @id OR (@id IS NULL AND [Name] = @name)) AND [IsLocked] = 1
END
GO
CREATE PROCEDURE [dbo].[SpGDFDelete]
    @id uniqueidentifier = NULL,
    @name nvarchar(150),
    @success int OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    DELETE FROM [dbo].[BtGlobalData] WHERE ([DataGuid] = @id OR (@id IS NULL AND [Name] = @name))
    SET @success = CASE WHEN @@ROWCOUNT > 0 THEN 1 ELSE 0 END
END
GO
-- @success: 1 renamed, 0 no such field, -4 the new name is taken.
CREATE PROCEDURE [dbo].[SpGDFRename]
    @oldName nvarchar(150),
    @newName nvarchar(150),
    @newBlob varbinary(max) = NULL,
    @success int OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    IF EXISTS (SELECT * FROM [dbo].[BtGlobalData] WHERE [Name] = @newName AND [Name] <> @oldName)
    BEGIN
        SET @success = -4
        RETURN
    END
    UPDATE [dbo].[BtGlobalData] SET [Name] = @newName, [Blob] = ISNULL(@newBlob, [Blob]), [WriteTimeUTC] = GETUTCDATE()
    WHERE [Name] = @oldName
    SET @success = CASE WHEN @@ROWCOUNT > 0 THEN 1 ELSE 0 END
END
GO
CREATE PROCEDURE [dbo].[SpGDFMoveToFolder]
    @id uniqueidentifier = NULL,
    @name nvarchar(150),
    @newPath nvarchar(4000) = NULL,
    @success int OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @folder int
    SET @folder = 0
    IF LEN(ISNULL(@newPath, N'')) > 0
        EXEC [dbo].[SpGDFPathCreatePath] @path = @newPath, @pathDelimiter = N'/', @leafFolderId = @folder OUTPUT
    UPDATE [dbo].[BtGlobalData] SET [ParentFolderId] = NULLIF(@folder, 0)
    WHERE ([DataGuid] = @id OR (@id IS NULL AND [Name] = @name))
    SET @success = CASE WHEN @@ROWCOUNT > 0 THEN 1 ELSE 0 END
END
GO
-- @success: 1 locked, 0 locked by another host and process (named in @host and @hostPID),
-- -3 no such field.
CREATE PROCEDURE [dbo].[SpGDFLock]
    @id uniqueidentifier = NULL,
    @name nvarchar(150),
    @force int,
    @host nvarchar(150) OUTPUT,
    @hostPID int OUTPUT,
    @success int OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    IF NOT EXISTS (SELECT * FROM [dbo].[BtGlobalData] WHERE ([DataGuid] = @id OR (@id IS NULL AND [Name] = @name)))
    BEGIN
        SET @success = -3
        RETURN
    END
    UPDATE [dbo].[BtGlobalData] SET [IsLocked] = 1, [LockHost] = @host, [LockPID] = @hostPID, [LockTimeUTC] = GETUTCDATE()
    WHERE ([DataGuid] = @id OR (@id IS NULL AND [Name] = @name))
      AND (@force = 1 OR [IsLocked] = 0 OR ([LockHost] = @host AND [LockPID] = @hostPID))
    IF @@ROWCOUNT > 0
        SET @success = 1
    ELSE
    BEGIN
        SET @success = 0
        SELECT @host = [LockHost], @hostPID = [LockPID] FROM [dbo].[BtGlobalData]
        WHERE ([DataGuid] = @id OR (@id IS NULL AND [Name] = @name))
    END
END
GO
CREATE PROCEDURE [dbo].[SpGDFUnlock]
    @id uniqueidentifier = NULL,
    @name nvarchar(150),
    @success int OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    UPDATE [dbo].[BtGlobalData] SET [IsLocked] = 0, [LockHost] = NULL, [LockPID] = 0
    WHERE ([DataGuid] = @id OR (@id IS NULL AND [Name] = @name))
    SET @success = CASE WHEN @@ROWCOUNT > 0 THEN 1 ELSE 0 END
END
GO
-- @setOfIds: names each followed by a comma, or quoted GUIDs separated by commas (@idsAreGuids).
-- @success: 1 when every field in the set is now locked by @host and @hostPID, 0 when one is held by
-- another process.
CREATE PROCEDURE [dbo].[SpGDFLockSet]
    @setOfIds nvarchar(max),
    @numIds int,
    @idsAreGuids int,
    @numRetries int = 1,
    @sleepBetweenMsecs int = 0,
    @host nvarchar(150),
    @hostPID int,
    @doTransaction int,
    @success int OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    SET @success = 0
    IF @doTransaction = 1
        BEGIN TRANSACTION
    IF EXISTS (SELECT * FROM [dbo].[BtGlobalData]
               WHERE [IsLocked] = 1 AND NOT ([LockHost] = @host AND [LockPID] = @hostPID)
                 AND ((@idsAreGuids = 0 AND CHARINDEX(N',' + [Name] + N',', N',' + @setOfIds) > 0)
                   OR (@idsAreGuids <> 0 AND CHARINDEX(N'''' + CONVERT(nvarchar(36), [DataGuid]) + N'''', @setOfIds) > 0)))
    BEGIN
        IF @doTransaction = 1
            ROLLBACK TRANSACTION
        RETURN
    END
    UPDATE [dbo].[BtGlobalData] SET [IsLocked] = 1, [LockHost] = @host, [LockPID] = @hostPID, [LockTimeUTC] = GETUTCDATE()
    WHERE (@idsAreGuids = 0 AND CHARINDEX(N',' + [Name] + N',', N',' + @setOfIds) > 0)
       OR (@idsAreGuids <> 0 AND CHARINDEX(N'''' + CONVERT(nvarchar(36), [DataGuid]) + N'''', @setOfIds) > 0)
    SET @success = 1
    IF @doTransaction = 1
        COMMIT TRANSACTION
END
GO
CREATE PROCEDURE [dbo].[SpGDFUnlockSet]
    @setOfIds nvarchar(max),
    @numIds int,
    @idsAreGuids int,
    @doTransaction int,
    @success int OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    IF @doTransaction = 1
        BEGIN TRANSACTION
    UPDATE [dbo].[BtGlobalData] SET [IsLocked] = 0, [LockHost] = NULL, [LockPID] = 0
    WHERE (@idsAreGuids = 0 AND CHARINDEX(N',' + [Name] + N',', N',' + @setOfIds) > 0)
       OR (@idsAreGuids <> 0 AND CHARINDEX(N'''' + CONVERT(nvarchar(36), [DataGuid]) + N'''', @setOfIds) > 0)
    SET @success = 1
    IF @doTransaction = 1
        COMMIT TRANSACTION
END
GO
-- Releases this host's locks older than @timeoutSecs, of the processes in @listOfPIDs (a comma
-- list) or of all its processes.
CREATE PROCEDURE [dbo].[SpGDFUnlockTimedOut]
    @timeoutSecs int,
    @host nvarchar(150),
    @listOfPIDs nvarchar(max) = NULL
AS
BEGIN
    SET NOCOUNT ON
    UPDATE [dbo].[BtGlobalData] SET [IsLocked] = 0, [LockHost] = NULL, [LockPID] = 0
    WHERE [IsLocked] = 1 AND [LockHost] = @host AND [LockTimeUTC] < DATEADD(second, -@timeoutSecs, GETUTCDATE())
      AND (@listOfPIDs IS NULL OR CHARINDEX(N',' + CONVERT(nvarchar(12), [LockPID]) + N',', N',' + @listOfPIDs + N',') > 0)
END
GO
-- Deletes a folder, its subfolders and the fields in them.
CREATE PROCEDURE [dbo].[SpGDFDeleteSetAndPath]
    @fullPathToFolder nvarchar(4000),
    @pathDelimiter nvarchar(10),
    @success int OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @root int
    SET @success = 0
    SET @root = [dbo].[udfGDFGetFolderFromPath](@fullPathToFolder, @pathDelimiter)
    IF @root IS NULL OR @root = 0
        RETURN;
    WITH [Subtree] ([Id]) AS
        (SELECT [Id] FROM [dbo].[BtGlobalDataFolders] WHERE [Id] = @root
         UNION ALL
         SELECT f.[Id] FROM [dbo].[BtGlobalDataFolders] f JOIN [Subtree] s ON f.[ParentId] = s.[Id])
    DELETE FROM [dbo].[BtGlobalData] WHERE [ParentFolderId] IN (SELECT [Id] FROM [Subtree]);
    WITH [Subtree] ([Id]) AS
        (SELECT [Id] FROM [dbo].[BtGlobalDataFolders] WHERE [Id] = @root
         UNION ALL
         SELECT f.[Id] FROM [dbo].[BtGlobalDataFolders] f JOIN [Subtree] s ON f.[ParentId] = s.[Id])
    DELETE FROM [dbo].[BtGlobalDataFolders] WHERE [Id] IN (SELECT [Id] FROM [Subtree])
    SET @success = 1
END
GO
-- Deletes a folder and its subfolders when no field is in them.
CREATE PROCEDURE [dbo].[SpGDFPathDeleteSubtree]
    @fullPathToFolder nvarchar(4000),
    @pathDelimiter nvarchar(10),
    @success int OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @root int
    SET @success = 0
    SET @root = [dbo].[udfGDFGetFolderFromPath](@fullPathToFolder, @pathDelimiter)
    IF @root IS NULL OR @root = 0
        RETURN;
    WITH [Subtree] ([Id]) AS
        (SELECT [Id] FROM [dbo].[BtGlobalDataFolders] WHERE [Id] = @root
         UNION ALL
         SELECT f.[Id] FROM [dbo].[BtGlobalDataFolders] f JOIN [Subtree] s ON f.[ParentId] = s.[Id])
    DELETE FROM [dbo].[BtGlobalDataFolders] WHERE [Id] IN (SELECT [Id] FROM [Subtree])
        AND NOT EXISTS (SELECT * FROM [dbo].[BtGlobalData] WHERE [ParentFolderId] IN (SELECT [Id] FROM [Subtree]))
    SET @success = CASE WHEN @@ROWCOUNT > 0 THEN 1 ELSE 0 END
END
GO
-- Moves the folder @folder from the folder @oldPath into the folder @newPath ('' for the top).
CREATE PROCEDURE [dbo].[SpGDFPathMoveFolder]
    @oldPath nvarchar(4000),
    @newPath nvarchar(4000),
    @folder nvarchar(262),
    @pathDelimiter nvarchar(10),
    @success int OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @source int, @target int, @up int
    SET @success = 0
    SET @source = [dbo].[udfGDFGetFolderFromPath](ISNULL(@oldPath, N'') + @pathDelimiter + @folder, @pathDelimiter)
    IF @source IS NULL OR @source = 0
        RETURN
    EXEC [dbo].[SpGDFPathCreatePath] @path = @newPath, @pathDelimiter = @pathDelimiter, @leafFolderId = @target OUTPUT
    SET @up = @target
    WHILE @up IS NOT NULL AND @up <> 0
    BEGIN
        IF @up = @source
            RETURN
        SELECT @up = [ParentId] FROM [dbo].[BtGlobalDataFolders] WHERE [Id] = @up
    END
    IF EXISTS (SELECT * FROM [dbo].[BtGlobalDataFolders] WHERE [Name] = @folder AND ISNULL([ParentId], 0) = @target AND [Id] <> @source)
        RETURN
    UPDATE [dbo].[BtGlobalDataFolders] SET [ParentId] = NULLIF(@target, 0) WHERE [Id] = @source
    SET @success = 1
END
GO
CREATE PROCEDURE [dbo].[SpGDFPathRenameFolder]
    @fullPathToFolder nvarchar(4000),
    @newName nvarchar(262),
    @pathDelimiter nvarchar(10),
    @success int OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @folder int, @parent int
    SET @success = 0
    SET @folder = [dbo].[udfGDFGetFolderFromPath](@fullPathToFolder, @pathDelimiter)
    IF @folder IS NULL OR @folder = 0
        RETURN
    SELECT @parent = ISNULL([ParentId], 0) FROM [dbo].[BtGlobalDataFolders] WHERE [Id] = @folder
    IF EXISTS (SELECT * FROM [dbo].[BtGlobalDataFolders] WHERE [Name] = @newName AND ISNULL([ParentId], 0) = @parent AND [Id] <> @folder)
        RETURN
    UPDATE [dbo].[BtGlobalDataFolders] SET [Name] = @newName WHERE [Id] = @folder
    SET @success = 1
END
GO
