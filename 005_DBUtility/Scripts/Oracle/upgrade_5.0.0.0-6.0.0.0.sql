-- Fix finished transfers: a finished transfer (2) gets an end time.
UPDATE TBL_TRANSFERS SET ENDTIME = STARTTIME WHERE STATUS = 2 AND ENDTIME IS NULL
/
