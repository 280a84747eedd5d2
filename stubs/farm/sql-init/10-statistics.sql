-- Sample farm: the statistics database (its schema: the add-on scripts linked as 11 to 13, its rows: 14).
CREATE DATABASE MLStatistics
GO
USE MLStatistics
GO
