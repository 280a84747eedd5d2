-- Stand-in for the analytics add-on's queue database script, version 1: the hits waiting to be processed.
CREATE TABLE [dbo].[MLSTQueue] (
    [Id] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Created] datetime NOT NULL,
    [SiteId] uniqueidentifier NOT NULL,
    [WebAppId] uniqueidentifier NOT NULL,
    [Url] nvarchar(max) NOT NULL,
    [Extension] nvarchar(50) NULL,
    [UserLogin] nvarchar(255) NULL
)
GO
EXEC sp_addextendedproperty @name = N'MLSTVersion', @value = 1
GO
