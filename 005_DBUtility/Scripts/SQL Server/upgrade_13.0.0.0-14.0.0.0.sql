-- Fix the purge script: remove the client operations it left without a connection.
DELETE FROM tbl_ClientOper WHERE ConnectionID NOT IN (SELECT ConnectionID FROM tbl_SocketConnections)
GO
