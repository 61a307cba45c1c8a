-- Add the stored procedure for AS2 message search.
CREATE PROCEDURE sp_SearchAS2Messages @MessageIDHeader NVARCHAR(255) AS
BEGIN
    SELECT MessageID, MessageIDHeader, MDN, Time_stamp FROM tbl_AS2Messages WHERE MessageIDHeader = @MessageIDHeader;
END
GO
