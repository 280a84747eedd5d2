-- Sample farm: the content database of http://portal.example (webs, pages, activated features and web parts; some features lack their definition in farm.xml and some web part types cannot be loaded).
CREATE DATABASE WSS_Content
GO
USE WSS_Content
GO
CREATE TABLE [dbo].[Webs] (
    [Id] uniqueidentifier NOT NULL PRIMARY KEY,
    [SiteId] uniqueidentifier NOT NULL,
    [ParentWebId] uniqueidentifier NULL,
    [FullUrl] nvarchar(256) NOT NULL,
    [Title] nvarchar(255) NULL
)
GO
CREATE TABLE [dbo].[AllDocs] (
    [Id] uniqueidentifier NOT NULL PRIMARY KEY,
    [SiteId] uniqueidentifier NOT NULL,
    [WebId] uniqueidentifier NOT NULL,
    [DirName] nvarchar(256) NOT NULL,
    [LeafName] nvarchar(128) NOT NULL
)
GO
CREATE TABLE [dbo].[Features] (
    [SiteId] uniqueidentifier NOT NULL,
    [WebId] uniqueidentifier NOT NULL,
    [FeatureId] uniqueidentifier NOT NULL,
    [TimeActivated] datetime NOT NULL,
    [Version] nvarchar(64) NULL,
    PRIMARY KEY ([SiteId], [WebId], [FeatureId])
)
GO
CREATE TABLE [dbo].[AllWebParts] (
    [tp_ID] uniqueidentifier NOT NULL PRIMARY KEY,
    [tp_SiteId] uniqueidentifier NOT NULL,
    [tp_PageUrlID] uniqueidentifier NOT NULL,
    [tp_WebPartTypeId] uniqueidentifier NULL,
    [tp_Assembly] nvarchar(255) NULL,
    [tp_Class] nvarchar(255) NULL,
    [tp_ZoneID] nvarchar(64) NULL
)
GO
INSERT INTO [dbo].[Webs] ([Id], [SiteId], [ParentWebId], [FullUrl], [Title]) VALUES
('3c1e7a52-0b6f-4d8e-9a21-6f4b8c2d1e01', '940d8159-5e2f-4bad-a172-fecb6e792268', NULL, N'', N'Portal'),
('3c1e7a52-0b6f-4d8e-9a21-6f4b8c2d1e02', '940d8159-5e2f-4bad-a172-fecb6e792268', '3c1e7a52-0b6f-4d8e-9a21-6f4b8c2d1e01', N'news', N'News'),
('3c1e7a52-0b6f-4d8e-9a21-6f4b8c2d1e03', '807d4d8d-de35-4456-979d-fcf3bbaa8a98', NULL, N'sites/team', N'Team'),
('3c1e7a52-0b6f-4d8e-9a21-6f4b8c2d1e04', 'd6816bb5-49a9-45de-9fe3-054161b8dc8d', NULL, N'sites/legacy', N'Legacy'),
('3c1e7a52-0b6f-4d8e-9a21-6f4b8c2d1e05', '4dd72ada-6a44-4fc6-94fa-53cabededdc2', NULL, N'sites/locked', N'Locked')
GO
INSERT INTO [dbo].[AllDocs] ([Id], [SiteId], [WebId], [DirName], [LeafName]) VALUES
('8a4d2f60-1c7e-4b3a-b5d9-0e6f7a8b9c01', '940d8159-5e2f-4bad-a172-fecb6e792268', '3c1e7a52-0b6f-4d8e-9a21-6f4b8c2d1e01', N'SitePages', N'Home.aspx'),
('8a4d2f60-1c7e-4b3a-b5d9-0e6f7a8b9c02', '940d8159-5e2f-4bad-a172-fecb6e792268', '3c1e7a52-0b6f-4d8e-9a21-6f4b8c2d1e02', N'news/Pages', N'default.aspx'),
('8a4d2f60-1c7e-4b3a-b5d9-0e6f7a8b9c03', '807d4d8d-de35-4456-979d-fcf3bbaa8a98', '3c1e7a52-0b6f-4d8e-9a21-6f4b8c2d1e03', N'sites/team/SitePages', N'Home.aspx'),
('8a4d2f60-1c7e-4b3a-b5d9-0e6f7a8b9c04', 'd6816bb5-49a9-45de-9fe3-054161b8dc8d', '3c1e7a52-0b6f-4d8e-9a21-6f4b8c2d1e04', N'sites/legacy/Pages', N'default.aspx')
GO
-- MLStatSite, MLStatSite14 and MLRibbon are defined in the farm; MLCustomizableDashboard is not
-- installed and 6f0e2d1c-... belongs to a removed solution.
INSERT INTO [dbo].[Features] ([SiteId], [WebId], [FeatureId], [TimeActivated], [Version]) VALUES
('940d8159-5e2f-4bad-a172-fecb6e792268', '00000000-0000-0000-0000-000000000000', 'b257b1a7-b46c-4fab-845f-e3f1162c6aac', '2024-03-04 10:12:00', N'15.0.0.0'),
('940d8159-5e2f-4bad-a172-fecb6e792268', '00000000-0000-0000-0000-000000000000', 'ac1cac0a-459d-4326-8ee3-0f91990f67f4', '2024-03-04 10:12:05', N'15.0.0.0'),
('d6816bb5-49a9-45de-9fe3-054161b8dc8d', '00000000-0000-0000-0000-000000000000', 'e7cb2df0-85fb-4e89-a263-9588161312a2', '2024-03-05 09:00:00', N'15.0.0.0'),
('807d4d8d-de35-4456-979d-fcf3bbaa8a98', '00000000-0000-0000-0000-000000000000', '2bae7960-4c3c-443d-b69d-8ad5ec0014d8', '2024-03-06 14:30:00', N'15.0.0.0'),
('940d8159-5e2f-4bad-a172-fecb6e792268', '3c1e7a52-0b6f-4d8e-9a21-6f4b8c2d1e02', '6f0e2d1c-5b4a-4938-8271-60f5e4d3c2b1', '2023-11-20 16:45:00', N'1.0.0.0'),
('d6816bb5-49a9-45de-9fe3-054161b8dc8d', '3c1e7a52-0b6f-4d8e-9a21-6f4b8c2d1e04', '6f0e2d1c-5b4a-4938-8271-60f5e4d3c2b1', '2023-11-21 08:05:00', N'1.0.0.0')
GO
-- Calendar and Xml load from System.Web; the weather and stock ticker web parts' assembly is gone.
INSERT INTO [dbo].[AllWebParts] ([tp_ID], [tp_SiteId], [tp_PageUrlID], [tp_WebPartTypeId], [tp_Assembly], [tp_Class], [tp_ZoneID]) VALUES
('c7b3e915-2d4f-4a6b-8c1e-9f0a1b2c3d01', '940d8159-5e2f-4bad-a172-fecb6e792268', '8a4d2f60-1c7e-4b3a-b5d9-0e6f7a8b9c01', '0d9c8b7a-6f5e-4d3c-2b1a-09f8e7d6c501', N'System.Web, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a', N'System.Web.UI.WebControls.Calendar', N'Left'),
('c7b3e915-2d4f-4a6b-8c1e-9f0a1b2c3d02', '940d8159-5e2f-4bad-a172-fecb6e792268', '8a4d2f60-1c7e-4b3a-b5d9-0e6f7a8b9c01', '0d9c8b7a-6f5e-4d3c-2b1a-09f8e7d6c502', N'Example.Weather, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null', N'Example.Weather.WeatherWebPart', N'Right'),
('c7b3e915-2d4f-4a6b-8c1e-9f0a1b2c3d03', '940d8159-5e2f-4bad-a172-fecb6e792268', '8a4d2f60-1c7e-4b3a-b5d9-0e6f7a8b9c02', '0d9c8b7a-6f5e-4d3c-2b1a-09f8e7d6c503', N'System.Web, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a', N'System.Web.UI.WebControls.Xml', N'Main'),
('c7b3e915-2d4f-4a6b-8c1e-9f0a1b2c3d04', '807d4d8d-de35-4456-979d-fcf3bbaa8a98', '8a4d2f60-1c7e-4b3a-b5d9-0e6f7a8b9c03', '0d9c8b7a-6f5e-4d3c-2b1a-09f8e7d6c502', N'Example.Weather, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null', N'Example.Weather.WeatherWebPart', N'Left'),
('c7b3e915-2d4f-4a6b-8c1e-9f0a1b2c3d05', 'd6816bb5-49a9-45de-9fe3-054161b8dc8d', '8a4d2f60-1c7e-4b3a-b5d9-0e6f7a8b9c04', '0d9c8b7a-6f5e-4d3c-2b1a-09f8e7d6c504', N'Example.Weather, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null', N'Example.Weather.StockTickerWebPart', N'Main')
GO
