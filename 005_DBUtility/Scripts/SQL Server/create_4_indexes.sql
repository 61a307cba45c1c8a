-- SQL Server schema 27.0.0.0: the indexes.
CREATE INDEX IX_tbl_Transfers_StartTime ON tbl_Transfers (StartTime)
GO
CREATE INDEX IX_tbl_AS2Messages_MessageIDHeader ON tbl_AS2Messages (MessageIDHeader)
GO
CREATE INDEX IX_tbl_WorkspaceAudit_ActionID ON tbl_WorkspaceAudit (ActionID)
GO
CREATE INDEX IX_tbl_SocketConnections_Time_stamp ON tbl_SocketConnections (Time_stamp)
GO
CREATE INDEX IX_tbl_ClientOper_Time_stamp ON tbl_ClientOper (Time_stamp)
GO
