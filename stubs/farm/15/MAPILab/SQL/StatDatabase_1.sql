-- Stand-in for the analytics add-on's statistics database script, version 1: the collected data and the report tables.
CREATE TABLE [dbo].[urls] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Url] nvarchar(max) NOT NULL
)
GO
CREATE TABLE [dbo].[sites] (
    [siteid] uniqueidentifier NOT NULL PRIMARY KEY,
    [url] nvarchar(max) NOT NULL,
    [webappid] uniqueidentifier NOT NULL
)
GO
CREATE TABLE [dbo].[Hits] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Created] datetime NOT NULL,
    [SiteId] uniqueidentifier NOT NULL,
    [WebAppId] uniqueidentifier NOT NULL,
    [UrlId] bigint NOT NULL,
    [Extension] nvarchar(50) NULL,
    [UserLogin] nvarchar(255) NULL,
    [IdentityId] int NULL
)
GO
CREATE TABLE [dbo].[Searches] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Created] datetime NOT NULL,
    [SiteId] uniqueidentifier NOT NULL,
    [Query] nvarchar(255) NOT NULL,
    [UserLogin] nvarchar(255) NULL
)
GO
CREATE TABLE [dbo].[Identities] (
    [Id] int NOT NULL PRIMARY KEY,
    [UserName] nvarchar(255) NULL
)
GO
CREATE TABLE [dbo].[SPUsers] (
    [Id] int NOT NULL PRIMARY KEY,
    [Login] nvarchar(255) NULL,
    [FormattedLogin] nvarchar(255) NULL
)
GO
CREATE TABLE [dbo].[SPUsersVersions] (
    [Id] int NOT NULL PRIMARY KEY,
    [UserId] int NOT NULL,
    [ADUserVersion] int NULL,
    [Created] datetime NOT NULL,
    [Name] nvarchar(255) NULL,
    [Email] nvarchar(255) NULL,
    [Notes] nvarchar(max) NULL,
    [Title] nvarchar(255) NULL
)
GO
CREATE TABLE [dbo].[SPUsersProfiles] (
    [Id] int NOT NULL PRIMARY KEY,
    [Login] nvarchar(255) NULL,
    [Name] nvarchar(255) NULL
)
GO
CREATE TABLE [dbo].[SPUsersProfileVersions] (
    [Id] int NOT NULL PRIMARY KEY,
    [ProfileId] int NOT NULL,
    [Created] datetime NOT NULL,
    [Login] nvarchar(255) NULL
)
GO
CREATE TABLE [dbo].[ADObjectsVersions] (
    [Id] int NOT NULL PRIMARY KEY,
    [Created] datetime NOT NULL,
    [DistinguishedName] nvarchar(max) NULL,
    [Name] nvarchar(255) NULL,
    [DisplayName] nvarchar(255) NULL,
    [CanonicalName] nvarchar(max) NULL,
    [CommonName] nvarchar(255) NULL,
    [Description] nvarchar(max) NULL
)
GO
CREATE TABLE [dbo].[ADUsersVersions] (
    [Id] int NOT NULL PRIMARY KEY,
    [Mail] nvarchar(255) NULL,
    [SAMAccountName] nvarchar(255) NULL,
    [StateProvince] nvarchar(255) NULL,
    [StreetAddress] nvarchar(255) NULL,
    [Title] nvarchar(255) NULL,
    [UserPrincipalName] nvarchar(255) NULL,
    [WWWHomePage] nvarchar(255) NULL
)
GO
CREATE TABLE [dbo].[ReportVisitsWeb] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Date] datetime NOT NULL,
    [SiteGuid] uniqueidentifier NOT NULL,
    [WebGuid] uniqueidentifier NOT NULL,
    [Visits] int NOT NULL,
    [CanonicalName] nvarchar(max) NULL,
    [ADAccountName] nvarchar(255) NULL,
    [SPUserName] nvarchar(255) NULL,
    [SPAccountName] nvarchar(255) NULL
)
GO
CREATE TABLE [dbo].[ReportVisitsSite] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Date] datetime NOT NULL,
    [SiteGuid] uniqueidentifier NOT NULL,
    [Visits] int NOT NULL,
    [CanonicalName] nvarchar(max) NULL,
    [ADAccountName] nvarchar(255) NULL,
    [SPUserName] nvarchar(255) NULL,
    [SPAccountName] nvarchar(255) NULL
)
GO
CREATE TABLE [dbo].[ReportSearches] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Date] datetime NOT NULL,
    [SiteGuid] uniqueidentifier NOT NULL,
    [Query] nvarchar(255) NOT NULL,
    [Searches] int NOT NULL,
    [CanonicalName] nvarchar(max) NULL,
    [ADAccountName] nvarchar(255) NULL,
    [SPUserName] nvarchar(255) NULL,
    [SPAccountName] nvarchar(255) NULL
)
GO
CREATE TABLE [dbo].[ReportPageviews] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Date] datetime NOT NULL,
    [SiteGuid] uniqueidentifier NOT NULL,
    [WebGuid] uniqueidentifier NOT NULL,
    [UrlId] bigint NOT NULL,
    [Pageviews] int NOT NULL,
    [CanonicalName] nvarchar(max) NULL,
    [ADAccountName] nvarchar(255) NULL,
    [SPUserName] nvarchar(255) NULL,
    [SPAccountName] nvarchar(255) NULL
)
GO
CREATE TABLE [dbo].[ReportMonthlyTopContent] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Month] datetime NOT NULL,
    [SiteGuid] uniqueidentifier NOT NULL,
    [UrlId] bigint NOT NULL,
    [Hits] int NOT NULL,
    [CanonicalName] nvarchar(max) NULL,
    [ADAccountName] nvarchar(255) NULL,
    [SPUserName] nvarchar(255) NULL,
    [SPAccountName] nvarchar(255) NULL
)
GO
CREATE TABLE [dbo].[ReportListItemsUsage] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Date] datetime NOT NULL,
    [SiteGuid] uniqueidentifier NOT NULL,
    [UrlId] bigint NOT NULL,
    [Hits] int NOT NULL,
    [CanonicalName] nvarchar(max) NULL,
    [ADAccountName] nvarchar(255) NULL,
    [SPUserName] nvarchar(255) NULL,
    [SPAccountName] nvarchar(255) NULL
)
GO
CREATE TABLE [dbo].[ReportDocumentsUsage] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Date] datetime NOT NULL,
    [SiteGuid] uniqueidentifier NOT NULL,
    [UrlId] bigint NOT NULL,
    [Hits] int NOT NULL,
    [CanonicalName] nvarchar(max) NULL,
    [ADAccountName] nvarchar(255) NULL,
    [SPUserName] nvarchar(255) NULL,
    [SPAccountName] nvarchar(255) NULL
)
GO
CREATE TABLE [dbo].[ReportMonthlyTrafficSources] (
    [Month] datetime NOT NULL,
    [SiteGuid] uniqueidentifier NOT NULL,
    [WebGuid] uniqueidentifier NOT NULL,
    [SPUserVersionId] int NOT NULL,
    [Referrer] nvarchar(max) NULL,
    [Visits] int NOT NULL,
    [CanonicalName] nvarchar(max) NULL,
    [ADAccountName] nvarchar(255) NULL,
    [SPUserName] nvarchar(255) NULL,
    [SPAccountName] nvarchar(255) NULL,
    PRIMARY KEY ([Month], [SiteGuid], [WebGuid], [SPUserVersionId])
)
GO
EXEC sp_addextendedproperty @name = N'MLSTVersion', @value = 1
GO
