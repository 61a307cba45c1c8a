-- Fix the upgrade event action.
UPDATE tbl_Events SET ActionID = (SELECT ActionID FROM tbl_Actions WHERE Name = 'Upgrade') WHERE EventName = 'Upgrade'
GO
