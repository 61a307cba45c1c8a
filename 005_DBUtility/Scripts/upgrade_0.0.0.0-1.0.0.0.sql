-- SQLite schema 1.0.0.0: the sites, their participations, the advanced workflow tasks and the version table.
CREATE TABLE IF NOT EXISTS Site (
    "ID" INTEGER PRIMARY KEY,
    "Name" TEXT NOT NULL
);
CREATE TABLE IF NOT EXISTS Participation (
    "ID" INTEGER PRIMARY KEY,
    "SiteID" INTEGER NOT NULL CONSTRAINT "FK_Participation_Site" REFERENCES "Site" ("ID"),
    "Name" TEXT
);
CREATE INDEX IF NOT EXISTS IX_Participation_SiteID ON Participation ("SiteID");
CREATE TABLE IF NOT EXISTS AdvancedWorkflow (
    "ID" INTEGER PRIMARY KEY,
    "Name" TEXT NOT NULL,
    "Code" TEXT NOT NULL
);
CREATE TABLE IF NOT EXISTS SchemaVersion (Version TEXT NOT NULL);
