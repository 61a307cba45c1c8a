-- Fix finished transfers again: no end time before the start time.
UPDATE TBL_TRANSFERS SET ENDTIME = STARTTIME WHERE STATUS = 2 AND ENDTIME < STARTTIME
/
