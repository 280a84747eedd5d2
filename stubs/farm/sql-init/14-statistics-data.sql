-- Sample farm: rows of the statistics database (users, sites, hits over a few days, report rows).
USE MLStatistics
GO
INSERT INTO [dbo].[sites] ([siteid], [url], [webappid]) VALUES
('940d8159-5e2f-4bad-a172-fecb6e792268', N'http://portal.example', '43aba8ee-2f55-4cdc-96a5-f58af374e44d'),
('807d4d8d-de35-4456-979d-fcf3bbaa8a98', N'http://portal.example/sites/team', '43aba8ee-2f55-4cdc-96a5-f58af374e44d'),
('d6816bb5-49a9-45de-9fe3-054161b8dc8d', N'http://portal.example/sites/legacy', '43aba8ee-2f55-4cdc-96a5-f58af374e44d'),
('5f0c2a7e-9d41-4b6a-8e3f-2c1d7b9a6e05', N'http://oldportal.example/sites/archive', 'a3e9d1c4-7b28-4f65-9d0e-4c8b2f1a7d36')
GO
INSERT INTO [dbo].[urls] ([Url]) VALUES
(N'http://portal.example/default.aspx'),
(N'http://portal.example/Shared Documents/Budget 2024.xlsx'),
(N'http://portal.example/Shared Documents/Handbook.pdf'),
(N'http://portal.example/Lists/Announcements/DispForm.aspx?ID=1'),
(N'http://portal.example/sites/team/default.aspx'),
(N'http://portal.example/sites/legacy/default.aspx'),
(N'http://oldportal.example/sites/archive/default.aspx')
GO
INSERT INTO [dbo].[Identities] ([Id], [UserName]) VALUES
(1, N'EXAMPLE\alice'),
(2, N'EXAMPLE\bob'),
(3, N'EXAMPLE\carol'),
(4, N'Anonymous')
GO
INSERT INTO [dbo].[SPUsers] ([Id], [Login], [FormattedLogin]) VALUES
(1, N'i:0#.w|example\alice', N'EXAMPLE\alice'),
(2, N'i:0#.w|example\bob', N'EXAMPLE\bob'),
(3, N'i:0#.w|example\carol', N'EXAMPLE\carol'),
(4, N'Anonymous', N'Anonymous')
GO
INSERT INTO [dbo].[SPUsersVersions] ([Id], [UserId], [ADUserVersion], [Created], [Name], [Email], [Notes], [Title]) VALUES
(1, 1, 1, '2024-01-15 10:00:00', N'Alice Smith', N'alice@example.com', N'Marketing lead', N'Manager'),
(2, 2, 2, '2024-01-15 10:00:00', N'Bob Jones', N'bob@example.com', NULL, N'Engineer'),
(3, 3, 3, '2024-02-01 09:30:00', N'Carol White', N'carol@example.com', N'Works part time', N'Accountant'),
(4, 1, 4, '2024-04-02 08:00:00', N'Alice Smith', N'alice@example.com', N'Marketing lead', N'Director'),
(5, 4, NULL, '2024-01-15 10:00:00', N'Anonymous', NULL, NULL, NULL)
GO
INSERT INTO [dbo].[SPUsersProfiles] ([Id], [Login], [Name]) VALUES
(1, N'EXAMPLE\alice', N'Alice Smith'),
(2, N'EXAMPLE\bob', N'Bob Jones'),
(3, N'EXAMPLE\carol', N'Carol White')
GO
INSERT INTO [dbo].[SPUsersProfileVersions] ([Id], [ProfileId], [Created], [Login]) VALUES
(1, 1, '2024-01-15 10:00:00', N'EXAMPLE\alice'),
(2, 2, '2024-01-15 10:00:00', N'EXAMPLE\bob'),
(3, 3, '2024-02-01 09:30:00', N'EXAMPLE\carol')
GO
INSERT INTO [dbo].[ADUsersVersions] ([Id], [Mail], [SAMAccountName], [StateProvince], [StreetAddress], [Title], [UserPrincipalName], [WWWHomePage]) VALUES
(1, N'alice@example.com', N'alice', N'Somerset', N'12 Harbour Road', N'Manager', N'alice@example.com', N'http://portal.example/my/alice'),
(2, N'bob@example.com', N'bob', N'Somerset', N'3 Mill Lane', N'Engineer', N'bob@example.com', N'http://portal.example/my/bob'),
(3, N'carol@example.com', N'carol', N'Somerset', N'7 Station Street', N'Accountant', N'carol@example.com', N'http://portal.example/my/carol'),
(4, N'alice@example.com', N'alice', N'Somerset', N'12 Harbour Road', N'Director', N'alice@example.com', N'http://portal.example/my/alice')
GO
INSERT INTO [dbo].[ADObjectsVersions] ([Id], [Created], [DistinguishedName], [Name], [DisplayName], [CanonicalName], [CommonName], [Description]) VALUES
(1, '2024-01-15 10:00:00', N'CN=Alice Smith,OU=Staff,DC=example,DC=com', N'Alice Smith', N'Alice Smith', N'example.com/Staff/Alice Smith', N'Alice Smith', N'Manager'),
(2, '2024-01-15 10:00:00', N'CN=Bob Jones,OU=Staff,DC=example,DC=com', N'Bob Jones', N'Bob Jones', N'example.com/Staff/Bob Jones', N'Bob Jones', N'Engineer'),
(3, '2024-01-15 10:00:00', N'CN=Carol White,OU=Staff,DC=example,DC=com', N'Carol White', N'Carol White', N'example.com/Staff/Carol White', N'Carol White', N'Accountant'),
(4, '2024-04-15 10:00:00', N'CN=Alice Smith,OU=Staff,DC=example,DC=com', N'Alice Smith', N'Alice Smith', N'example.com/Staff/Alice Smith', N'Alice Smith', N'Director'),
(5, '2024-01-15 10:00:00', N'CN=Marketing,OU=Groups,DC=example,DC=com', N'Marketing', N'Marketing team', N'example.com/Groups/Marketing', N'Marketing', N'Marketing department group')
GO
INSERT INTO [dbo].[Hits] ([Created], [SiteId], [WebAppId], [UrlId], [Extension], [UserLogin], [IdentityId]) VALUES
('2024-05-06 08:55:10', '940d8159-5e2f-4bad-a172-fecb6e792268', '43aba8ee-2f55-4cdc-96a5-f58af374e44d', 1, N'aspx', N'i:0#.w|example\alice', 1),
('2024-05-06 09:02:41', '940d8159-5e2f-4bad-a172-fecb6e792268', '43aba8ee-2f55-4cdc-96a5-f58af374e44d', 2, N'xlsx', N'i:0#.w|example\alice', 1),
('2024-05-06 11:20:05', '940d8159-5e2f-4bad-a172-fecb6e792268', '43aba8ee-2f55-4cdc-96a5-f58af374e44d', 1, N'aspx', N'i:0#.w|example\bob', 2),
('2024-05-06 14:47:30', '807d4d8d-de35-4456-979d-fcf3bbaa8a98', '43aba8ee-2f55-4cdc-96a5-f58af374e44d', 5, N'aspx', N'i:0#.w|example\carol', 3),
('2024-05-07 08:31:00', '940d8159-5e2f-4bad-a172-fecb6e792268', '43aba8ee-2f55-4cdc-96a5-f58af374e44d', 1, N'aspx', N'i:0#.w|example\carol', 3),
('2024-05-07 08:33:12', '940d8159-5e2f-4bad-a172-fecb6e792268', '43aba8ee-2f55-4cdc-96a5-f58af374e44d', 3, N'pdf', N'i:0#.w|example\carol', 3),
('2024-05-07 10:05:59', 'd6816bb5-49a9-45de-9fe3-054161b8dc8d', '43aba8ee-2f55-4cdc-96a5-f58af374e44d', 6, N'aspx', N'i:0#.w|example\bob', 2),
('2024-05-07 16:12:44', '940d8159-5e2f-4bad-a172-fecb6e792268', '43aba8ee-2f55-4cdc-96a5-f58af374e44d', 4, N'aspx', NULL, 4),
('2024-05-08 09:10:10', '940d8159-5e2f-4bad-a172-fecb6e792268', '43aba8ee-2f55-4cdc-96a5-f58af374e44d', 1, N'aspx', N'i:0#.w|example\alice', 1),
('2024-05-08 09:11:02', '940d8159-5e2f-4bad-a172-fecb6e792268', '43aba8ee-2f55-4cdc-96a5-f58af374e44d', 2, N'xlsx', N'i:0#.w|example\alice', 1),
('2024-05-08 09:40:27', '940d8159-5e2f-4bad-a172-fecb6e792268', '43aba8ee-2f55-4cdc-96a5-f58af374e44d', 3, N'pdf', N'i:0#.w|example\bob', 2),
('2024-05-08 13:00:00', '5f0c2a7e-9d41-4b6a-8e3f-2c1d7b9a6e05', 'a3e9d1c4-7b28-4f65-9d0e-4c8b2f1a7d36', 7, N'aspx', N'i:0#.w|example\bob', 2),
('2024-05-09 07:58:31', '940d8159-5e2f-4bad-a172-fecb6e792268', '43aba8ee-2f55-4cdc-96a5-f58af374e44d', 1, N'aspx', N'i:0#.w|example\bob', 2),
('2024-05-09 12:26:19', '807d4d8d-de35-4456-979d-fcf3bbaa8a98', '43aba8ee-2f55-4cdc-96a5-f58af374e44d', 5, N'aspx', N'i:0#.w|example\alice', 1),
('2024-05-09 15:03:08', '940d8159-5e2f-4bad-a172-fecb6e792268', '43aba8ee-2f55-4cdc-96a5-f58af374e44d', 4, N'aspx', N'i:0#.w|example\carol', 3),
('2024-05-10 08:45:00', '940d8159-5e2f-4bad-a172-fecb6e792268', '43aba8ee-2f55-4cdc-96a5-f58af374e44d', 1, N'aspx', N'i:0#.w|example\alice', 1),
('2024-05-10 08:46:20', '940d8159-5e2f-4bad-a172-fecb6e792268', '43aba8ee-2f55-4cdc-96a5-f58af374e44d', 3, N'pdf', N'i:0#.w|example\alice', 1),
('2024-05-10 10:30:45', 'd6816bb5-49a9-45de-9fe3-054161b8dc8d', '43aba8ee-2f55-4cdc-96a5-f58af374e44d', 6, N'aspx', N'i:0#.w|example\carol', 3),
('2024-05-10 17:59:59', '940d8159-5e2f-4bad-a172-fecb6e792268', '43aba8ee-2f55-4cdc-96a5-f58af374e44d', 1, N'aspx', NULL, 4)
GO
INSERT INTO [dbo].[Searches] ([Created], [SiteId], [Query], [UserLogin]) VALUES
('2024-05-06 09:05:00', '940d8159-5e2f-4bad-a172-fecb6e792268', N'budget', N'i:0#.w|example\alice'),
('2024-05-07 08:32:10', '940d8159-5e2f-4bad-a172-fecb6e792268', N'handbook', N'i:0#.w|example\carol'),
('2024-05-09 12:20:00', '807d4d8d-de35-4456-979d-fcf3bbaa8a98', N'team calendar', N'i:0#.w|example\alice'),
('2024-05-10 08:44:30', '940d8159-5e2f-4bad-a172-fecb6e792268', N'handbook', N'i:0#.w|example\alice')
GO
INSERT INTO [dbo].[ReportVisitsWeb] ([Date], [SiteGuid], [WebGuid], [Visits], [CanonicalName], [ADAccountName], [SPUserName], [SPAccountName]) VALUES
('2024-05-06', '940d8159-5e2f-4bad-a172-fecb6e792268', '1b6f0e2d-3c4a-4e8b-9f7d-5a2c8e1b0d49', 2, N'example.com/Staff/Alice Smith', N'alice', N'Alice Smith', N'i:0#.w|example\alice'),
('2024-05-06', '807d4d8d-de35-4456-979d-fcf3bbaa8a98', '7c2d9e4f-1a3b-4c5d-8e6f-0a9b8c7d6e5f', 1, N'example.com/Staff/Carol White', N'carol', N'Carol White', N'i:0#.w|example\carol'),
('2024-05-07', 'd6816bb5-49a9-45de-9fe3-054161b8dc8d', 'e4d3c2b1-a098-4f7e-8d6c-5b4a39281706', 1, N'example.com/Staff/Bob Jones', N'bob', N'Bob Jones', N'i:0#.w|example\bob'),
('2024-05-08', '940d8159-5e2f-4bad-a172-fecb6e792268', '1b6f0e2d-3c4a-4e8b-9f7d-5a2c8e1b0d49', 2, N'example.com/Staff/Bob Jones', N'bob', N'Bob Jones', N'i:0#.w|example\bob')
GO
INSERT INTO [dbo].[ReportVisitsSite] ([Date], [SiteGuid], [Visits], [CanonicalName], [ADAccountName], [SPUserName], [SPAccountName]) VALUES
('2024-05-06', '940d8159-5e2f-4bad-a172-fecb6e792268', 2, N'example.com/Staff/Alice Smith', N'alice', N'Alice Smith', N'i:0#.w|example\alice'),
('2024-05-07', '940d8159-5e2f-4bad-a172-fecb6e792268', 1, N'example.com/Staff/Carol White', N'carol', N'Carol White', N'i:0#.w|example\carol'),
('2024-05-09', '807d4d8d-de35-4456-979d-fcf3bbaa8a98', 1, N'example.com/Staff/Alice Smith', N'alice', N'Alice Smith', N'i:0#.w|example\alice')
GO
INSERT INTO [dbo].[ReportSearches] ([Date], [SiteGuid], [Query], [Searches], [CanonicalName], [ADAccountName], [SPUserName], [SPAccountName]) VALUES
('2024-05-06', '940d8159-5e2f-4bad-a172-fecb6e792268', N'budget', 1, N'example.com/Staff/Alice Smith', N'alice', N'Alice Smith', N'i:0#.w|example\alice'),
('2024-05-07', '940d8159-5e2f-4bad-a172-fecb6e792268', N'handbook', 1, N'example.com/Staff/Carol White', N'carol', N'Carol White', N'i:0#.w|example\carol'),
('2024-05-10', '940d8159-5e2f-4bad-a172-fecb6e792268', N'handbook', 1, N'example.com/Staff/Alice Smith', N'alice', N'Alice Smith', N'i:0#.w|example\alice')
GO
INSERT INTO [dbo].[ReportPageviews] ([Date], [SiteGuid], [WebGuid], [UrlId], [Pageviews], [CanonicalName], [ADAccountName], [SPUserName], [SPAccountName]) VALUES
('2024-05-06', '940d8159-5e2f-4bad-a172-fecb6e792268', '1b6f0e2d-3c4a-4e8b-9f7d-5a2c8e1b0d49', 1, 1, N'example.com/Staff/Alice Smith', N'alice', N'Alice Smith', N'i:0#.w|example\alice'),
('2024-05-06', '940d8159-5e2f-4bad-a172-fecb6e792268', '1b6f0e2d-3c4a-4e8b-9f7d-5a2c8e1b0d49', 1, 1, N'example.com/Staff/Bob Jones', N'bob', N'Bob Jones', N'i:0#.w|example\bob'),
('2024-05-07', '940d8159-5e2f-4bad-a172-fecb6e792268', '1b6f0e2d-3c4a-4e8b-9f7d-5a2c8e1b0d49', 1, 1, N'example.com/Staff/Carol White', N'carol', N'Carol White', N'i:0#.w|example\carol'),
('2024-05-08', '940d8159-5e2f-4bad-a172-fecb6e792268', '1b6f0e2d-3c4a-4e8b-9f7d-5a2c8e1b0d49', 1, 1, N'example.com/Staff/Alice Smith', N'alice', N'Alice Smith', N'i:0#.w|example\alice'),
('2024-05-09', '807d4d8d-de35-4456-979d-fcf3bbaa8a98', '7c2d9e4f-1a3b-4c5d-8e6f-0a9b8c7d6e5f', 5, 1, N'example.com/Staff/Alice Smith', N'alice', N'Alice Smith', N'i:0#.w|example\alice'),
('2024-05-10', 'd6816bb5-49a9-45de-9fe3-054161b8dc8d', 'e4d3c2b1-a098-4f7e-8d6c-5b4a39281706', 6, 1, N'example.com/Staff/Carol White', N'carol', N'Carol White', N'i:0#.w|example\carol')
GO
INSERT INTO [dbo].[ReportMonthlyTopContent] ([Month], [SiteGuid], [UrlId], [Hits], [CanonicalName], [ADAccountName], [SPUserName], [SPAccountName]) VALUES
('2024-05-01', '940d8159-5e2f-4bad-a172-fecb6e792268', 1, 4, N'example.com/Staff/Alice Smith', N'alice', N'Alice Smith', N'i:0#.w|example\alice'),
('2024-05-01', '940d8159-5e2f-4bad-a172-fecb6e792268', 3, 2, N'example.com/Staff/Carol White', N'carol', N'Carol White', N'i:0#.w|example\carol')
GO
INSERT INTO [dbo].[ReportListItemsUsage] ([Date], [SiteGuid], [UrlId], [Hits], [CanonicalName], [ADAccountName], [SPUserName], [SPAccountName]) VALUES
('2024-05-09', '940d8159-5e2f-4bad-a172-fecb6e792268', 4, 1, N'example.com/Staff/Bob Jones', N'bob', N'Bob Jones', N'i:0#.w|example\bob')
GO
INSERT INTO [dbo].[ReportDocumentsUsage] ([Date], [SiteGuid], [UrlId], [Hits], [CanonicalName], [ADAccountName], [SPUserName], [SPAccountName]) VALUES
('2024-05-06', '940d8159-5e2f-4bad-a172-fecb6e792268', 2, 1, N'example.com/Staff/Alice Smith', N'alice', N'Alice Smith', N'i:0#.w|example\alice'),
('2024-05-07', '940d8159-5e2f-4bad-a172-fecb6e792268', 3, 1, N'example.com/Staff/Carol White', N'carol', N'Carol White', N'i:0#.w|example\carol'),
('2024-05-08', '940d8159-5e2f-4bad-a172-fecb6e792268', 3, 1, N'example.com/Staff/Bob Jones', N'bob', N'Bob Jones', N'i:0#.w|example\bob')
GO
INSERT INTO [dbo].[ReportMonthlyTrafficSources] ([Month], [SiteGuid], [WebGuid], [SPUserVersionId], [Referrer], [Visits], [CanonicalName], [ADAccountName], [SPUserName], [SPAccountName]) VALUES
('2024-04-01', '940d8159-5e2f-4bad-a172-fecb6e792268', '1b6f0e2d-3c4a-4e8b-9f7d-5a2c8e1b0d49', 4, N'http://intranet.example/news', 3, N'example.com/Staff/Alice Smith', N'alice', N'Alice Smith', N'i:0#.w|example\alice'),
('2024-05-01', '940d8159-5e2f-4bad-a172-fecb6e792268', '1b6f0e2d-3c4a-4e8b-9f7d-5a2c8e1b0d49', 2, N'http://search.example/?q=handbook', 2, N'example.com/Staff/Bob Jones', N'bob', N'Bob Jones', N'i:0#.w|example\bob'),
('2024-05-01', '807d4d8d-de35-4456-979d-fcf3bbaa8a98', '7c2d9e4f-1a3b-4c5d-8e6f-0a9b8c7d6e5f', 3, NULL, 1, N'example.com/Staff/Carol White', N'carol', N'Carol White', N'i:0#.w|example\carol')
GO
INSERT INTO [dbo].[ReportDailyDocumentsPopularity] ([Date], [SiteGuid], [UrlId], [Hits]) VALUES
('2024-05-06', '940d8159-5e2f-4bad-a172-fecb6e792268', 2, 1),
('2024-05-07', '940d8159-5e2f-4bad-a172-fecb6e792268', 3, 1),
('2024-05-08', '940d8159-5e2f-4bad-a172-fecb6e792268', 2, 1),
('2024-05-10', '940d8159-5e2f-4bad-a172-fecb6e792268', 3, 1)
GO
INSERT INTO [dbo].[ReportDailyListItemsPopularity] ([Date], [SiteGuid], [UrlId], [Hits]) VALUES
('2024-05-07', '940d8159-5e2f-4bad-a172-fecb6e792268', 4, 1),
('2024-05-09', '940d8159-5e2f-4bad-a172-fecb6e792268', 4, 1)
GO
INSERT INTO [dbo].[ReportPerformance] ([Date], [SiteGuid], [UrlId], [Duration]) VALUES
('2024-05-08', '940d8159-5e2f-4bad-a172-fecb6e792268', 1, 0.412),
('2024-05-09', '807d4d8d-de35-4456-979d-fcf3bbaa8a98', 5, 1.25)
GO
