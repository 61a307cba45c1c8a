-- Drop the result codes table.
DROP TABLE TBL_RESULTCODES
/
