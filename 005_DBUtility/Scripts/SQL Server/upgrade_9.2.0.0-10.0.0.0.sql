-- Add workspace auditing.
CREATE TABLE tbl_WorkspaceAudit (AuditID INT IDENTITY(1,1) NOT NULL, WorkspaceID INT NOT NULL, ActionID INT NOT NULL, Time_stamp DATETIME NOT NULL)
GO
ALTER TABLE tbl_WorkspaceAudit ADD CONSTRAINT PK_tbl_WorkspaceAudit PRIMARY KEY (AuditID)
GO
ALTER TABLE tbl_WorkspaceAudit ADD CONSTRAINT FK_tbl_WorkspaceAudit_WorkspaceID FOREIGN KEY (WorkspaceID) REFERENCES tbl_Workspaces (WorkspaceID)
GO
