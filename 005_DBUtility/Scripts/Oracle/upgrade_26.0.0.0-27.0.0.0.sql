-- Add the destination of cloud transfers.
ALTER TABLE TBL_TRANSFERS ADD (DESTINATION NVARCHAR2(1024) NULL)
/
