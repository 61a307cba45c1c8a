-- Move the objects to the dbo schema (&SchemaName is the schema of the configured user).
ALTER SCHEMA dbo TRANSFER &SchemaName.tbl_Actions
GO
ALTER SCHEMA dbo TRANSFER &SchemaName.tbl_Transfers
GO
ALTER SCHEMA dbo TRANSFER &SchemaName.tbl_Events
GO
ALTER SCHEMA dbo TRANSFER &SchemaName.tbl_Workspaces
GO
