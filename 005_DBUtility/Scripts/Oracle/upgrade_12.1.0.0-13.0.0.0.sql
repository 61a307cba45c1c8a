-- Allow the workspace path to be null.
ALTER TABLE TBL_WORKSPACES MODIFY (PATH NULL)
/
