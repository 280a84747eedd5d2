-- Stand-in for the analytics add-on's statistics database script, version 2: daily popularity and performance reports.
CREATE TABLE [dbo].[ReportDailyDocumentsPopularity] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Date] datetime NOT NULL,
    [SiteGuid] uniqueidentifier NOT NULL,
    [UrlId] bigint NOT NULL,
    [Hits] int NOT NULL
)
GO
CREATE TABLE [dbo].[ReportDailyListItemsPopularity] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Date] datetime NOT NULL,
    [SiteGuid] uniqueidentifier NOT NULL,
    [UrlId] bigint NOT NULL,
    [Hits] int NOT NULL
)
GO
CREATE TABLE [dbo].[ReportPerformance] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Date] datetime NOT NULL,
    [SiteGuid] uniqueidentifier NOT NULL,
    [UrlId] bigint NOT NULL,
    [Duration] float NOT NULL
)
GO
EXEC sp_updateextendedproperty @name = N'MLSTVersion', @value = 2
GO
