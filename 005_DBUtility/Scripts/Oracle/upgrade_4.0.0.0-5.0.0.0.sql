-- Fix aborted transfers: a running transfer (1) with an end time was aborted (3).
UPDATE TBL_TRANSFERS SET STATUS = 3 WHERE STATUS = 1 AND ENDTIME IS NOT NULL
/
