-- Fix the purge script: remove the client operations it left without a connection.
DELETE FROM TBL_CLIENTOPER WHERE CONNECTIONID NOT IN (SELECT CONNECTIONID FROM TBL_SOCKETCONNECTIONS)
/
