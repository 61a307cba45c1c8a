-- SQL Server schema 27.0.0.0: the primary keys.
ALTER TABLE tbl_Actions ADD CONSTRAINT PK_tbl_Actions PRIMARY KEY (ActionID)
GO
ALTER TABLE tbl_Groups ADD CONSTRAINT PK_tbl_Groups PRIMARY KEY (GroupID)
GO
ALTER TABLE tbl_Transfers ADD CONSTRAINT PK_tbl_Transfers PRIMARY KEY (TransferID)
GO
ALTER TABLE tbl_Events ADD CONSTRAINT PK_tbl_Events PRIMARY KEY (EventID)
GO
ALTER TABLE tbl_EventRules ADD CONSTRAINT PK_tbl_EventRules PRIMARY KEY (RuleID)
GO
ALTER TABLE tbl_Workspaces ADD CONSTRAINT PK_tbl_Workspaces PRIMARY KEY (WorkspaceID)
GO
ALTER TABLE tbl_WorkspaceAudit ADD CONSTRAINT PK_tbl_WorkspaceAudit PRIMARY KEY (AuditID)
GO
ALTER TABLE tbl_OutlookAddInAudit ADD CONSTRAINT PK_tbl_OutlookAddInAudit PRIMARY KEY (AuditID)
GO
ALTER TABLE tbl_GDPRAudit ADD CONSTRAINT PK_tbl_GDPRAudit PRIMARY KEY (AuditID)
GO
ALTER TABLE tbl_AS2Messages ADD CONSTRAINT PK_tbl_AS2Messages PRIMARY KEY (MessageID)
GO
ALTER TABLE tbl_SocketConnections ADD CONSTRAINT PK_tbl_SocketConnections PRIMARY KEY (ConnectionID)
GO
ALTER TABLE tbl_ClientOper ADD CONSTRAINT PK_tbl_ClientOper PRIMARY KEY (OperID)
GO
ALTER TABLE tbl_Authentication ADD CONSTRAINT PK_tbl_Authentication PRIMARY KEY (AuthID)
GO
ALTER TABLE tbl_EventRuleTransfers ADD CONSTRAINT PK_tbl_EventRuleTransfers PRIMARY KEY (RuleID, TransferID)
GO
ALTER TABLE tbl_FactTraffic ADD CONSTRAINT PK_tbl_FactTraffic PRIMARY KEY (Day, ActionID)
GO
