-- Sample farm: hits waiting in the queue database (one of them for a disabled site collection).
USE MLQueue
GO
INSERT INTO [dbo].[MLSTQueue] ([Created], [SiteId], [WebAppId], [Url], [Extension], [UserLogin]) VALUES
('2024-05-11 08:01:12', '940d8159-5e2f-4bad-a172-fecb6e792268', '43aba8ee-2f55-4cdc-96a5-f58af374e44d', N'http://portal.example/default.aspx', N'aspx', N'i:0#.w|example\alice'),
('2024-05-11 08:02:40', '940d8159-5e2f-4bad-a172-fecb6e792268', '43aba8ee-2f55-4cdc-96a5-f58af374e44d', N'http://portal.example/Shared Documents/Handbook.pdf', N'pdf', N'i:0#.w|example\alice'),
('2024-05-11 09:15:03', '807d4d8d-de35-4456-979d-fcf3bbaa8a98', '43aba8ee-2f55-4cdc-96a5-f58af374e44d', N'http://portal.example/sites/team/default.aspx', N'aspx', N'i:0#.w|example\bob'),
('2024-05-11 10:27:55', '940d8159-5e2f-4bad-a172-fecb6e792268', '43aba8ee-2f55-4cdc-96a5-f58af374e44d', N'http://portal.example/Shared Documents/Q2 Plan.docx', N'docx', N'i:0#.w|example\carol'),
('2024-05-11 11:00:00', 'd6816bb5-49a9-45de-9fe3-054161b8dc8d', '43aba8ee-2f55-4cdc-96a5-f58af374e44d', N'http://portal.example/sites/legacy/default.aspx', N'aspx', NULL)
GO
