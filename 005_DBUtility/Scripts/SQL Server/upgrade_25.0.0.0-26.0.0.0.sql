-- Add a fingerprint to authentication.
ALTER TABLE tbl_Authentication ADD Fingerprint NVARCHAR(255) NULL
GO
