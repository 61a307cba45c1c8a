-- Update the event action descriptions.
UPDATE tbl_Actions SET Description = Name WHERE Description IS NULL
GO
