-- Optimize the AS2 message search.
CREATE INDEX IX_tbl_AS2Messages_MessageIDHeader ON tbl_AS2Messages (MessageIDHeader)
GO
