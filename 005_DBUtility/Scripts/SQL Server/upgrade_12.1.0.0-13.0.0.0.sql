-- Allow the workspace path to be null.
ALTER TABLE tbl_Workspaces ALTER COLUMN Path NVARCHAR(1024) NULL
GO
