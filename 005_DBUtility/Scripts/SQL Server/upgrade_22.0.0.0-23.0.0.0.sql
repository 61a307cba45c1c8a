-- Add columns to event rules.
ALTER TABLE tbl_EventRules ADD Enabled BIT NOT NULL DEFAULT 1, Priority INT NOT NULL DEFAULT 0
GO
