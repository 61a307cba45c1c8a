-- Expand the event name column.
ALTER TABLE tbl_Events ALTER COLUMN EventName NVARCHAR(512) NOT NULL
GO
