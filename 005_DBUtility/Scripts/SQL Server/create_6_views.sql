-- SQL Server schema 27.0.0.0: the views.
CREATE VIEW vw_Transfers AS SELECT t.TransferID, a.Name AS ActionName, t.Status, t.NodeName, t.Destination, t.StartTime, t.EndTime FROM tbl_Transfers t JOIN tbl_Actions a ON a.ActionID = t.ActionID
GO
CREATE VIEW vw_Traffic AS SELECT Day, SUM(Transfers) AS Transfers FROM tbl_FactTraffic GROUP BY Day
GO
