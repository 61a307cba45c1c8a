-- Add the action to client operations.
ALTER TABLE TBL_CLIENTOPER ADD (ACTIONID NUMBER(10) NULL)
/
