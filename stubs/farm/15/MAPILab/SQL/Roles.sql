-- Stand-in for the analytics add-on's database roles script: the roles the add-on's web and timer accounts use.
CREATE ROLE [MLSTReader]
GO
CREATE ROLE [MLSTWriter]
GO
GRANT SELECT TO [MLSTReader]
GO
GRANT SELECT, INSERT, UPDATE, DELETE TO [MLSTWriter]
GO
