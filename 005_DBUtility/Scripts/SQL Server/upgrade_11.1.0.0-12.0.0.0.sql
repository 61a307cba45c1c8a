-- Add the event rule transfers table.
CREATE TABLE tbl_EventRuleTransfers (RuleID INT NOT NULL, TransferID INT NOT NULL)
GO
ALTER TABLE tbl_EventRuleTransfers ADD CONSTRAINT PK_tbl_EventRuleTransfers PRIMARY KEY (RuleID, TransferID)
GO
ALTER TABLE tbl_EventRuleTransfers ADD CONSTRAINT FK_tbl_EventRuleTransfers_RuleID FOREIGN KEY (RuleID) REFERENCES tbl_EventRules (RuleID)
GO
ALTER TABLE tbl_EventRuleTransfers ADD CONSTRAINT FK_tbl_EventRuleTransfers_TransferID FOREIGN KEY (TransferID) REFERENCES tbl_Transfers (TransferID)
GO
