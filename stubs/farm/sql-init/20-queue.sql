-- Sample farm: the queue database (its schema: the add-on script linked as 21, its rows: 22).
CREATE DATABASE MLQueue
GO
USE MLQueue
GO
