-- Add Outlook add-in auditing.
CREATE TABLE tbl_OutlookAddInAudit (AuditID INT IDENTITY(1,1) NOT NULL, UserName NVARCHAR(255) NOT NULL, Subject NVARCHAR(1024) NULL, Time_stamp DATETIME NOT NULL)
GO
ALTER TABLE tbl_OutlookAddInAudit ADD CONSTRAINT PK_tbl_OutlookAddInAudit PRIMARY KEY (AuditID)
GO
CREATE PROCEDURE sp_OutlookAddInAudit @UserName NVARCHAR(255), @Subject NVARCHAR(1024) AS
BEGIN
    INSERT INTO tbl_OutlookAddInAudit (UserName, Subject, Time_stamp) VALUES (@UserName, @Subject, GETDATE());
END
GO
