-- SQL Server schema 27.0.0.0: the foreign keys.
ALTER TABLE tbl_Transfers ADD CONSTRAINT FK_tbl_Transfers_ActionID FOREIGN KEY (ActionID) REFERENCES tbl_Actions (ActionID)
GO
ALTER TABLE tbl_Events ADD CONSTRAINT FK_tbl_Events_ActionID FOREIGN KEY (ActionID) REFERENCES tbl_Actions (ActionID)
GO
ALTER TABLE tbl_EventRules ADD CONSTRAINT FK_tbl_EventRules_EventID FOREIGN KEY (EventID) REFERENCES tbl_Events (EventID)
GO
ALTER TABLE tbl_EventRuleTransfers ADD CONSTRAINT FK_tbl_EventRuleTransfers_RuleID FOREIGN KEY (RuleID) REFERENCES tbl_EventRules (RuleID)
GO
ALTER TABLE tbl_EventRuleTransfers ADD CONSTRAINT FK_tbl_EventRuleTransfers_TransferID FOREIGN KEY (TransferID) REFERENCES tbl_Transfers (TransferID)
GO
ALTER TABLE tbl_WorkspaceAudit ADD CONSTRAINT FK_tbl_WorkspaceAudit_WorkspaceID FOREIGN KEY (WorkspaceID) REFERENCES tbl_Workspaces (WorkspaceID)
GO
ALTER TABLE tbl_ClientOper ADD CONSTRAINT FK_tbl_ClientOper_ConnectionID FOREIGN KEY (ConnectionID) REFERENCES tbl_SocketConnections (ConnectionID)
GO
