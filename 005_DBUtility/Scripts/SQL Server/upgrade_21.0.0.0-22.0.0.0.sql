-- Add an index on workspace actions.
CREATE INDEX IX_tbl_WorkspaceAudit_ActionID ON tbl_WorkspaceAudit (ActionID)
GO
