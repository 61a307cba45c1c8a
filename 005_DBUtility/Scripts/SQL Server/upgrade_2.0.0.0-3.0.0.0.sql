-- Add the stored procedure that inserts groups.
CREATE PROCEDURE sp_InsertTblGroups @Name NVARCHAR(255) AS
BEGIN
    INSERT INTO tbl_Groups (Name) VALUES (@Name);
END
GO
