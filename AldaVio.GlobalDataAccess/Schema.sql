-- The tables of the data-access library for SQLite. A key left out of an INSERT gets a new random GUID
-- (16 bytes, read back as System.Guid).
CREATE TABLE IORelations (
	IorelationsGUID guid NOT NULL DEFAULT (randomblob(16)) PRIMARY KEY,
	FkInputs guid NULL,
	FkOuputs guid NULL,
	ModifiedBy integer NULL,
	ModifiedOn datetime NULL,
	CreatedOn datetime NULL
);

CREATE TABLE IORelations_tombstones (
	ID guid NOT NULL DEFAULT (randomblob(16)) PRIMARY KEY,
	DeletedPK guid NULL,
	DeletedDate datetime NULL
);
