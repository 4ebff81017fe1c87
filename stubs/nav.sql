-- Stand-in for the ERP's company database (not rebuilt): the one table the service fills,
-- for the company CRONUS.
CREATE TABLE "CRONUS$Currency Exchange Rate" (
    "Currency Code" varchar(10) NOT NULL,
    "Starting Date" date NOT NULL,
    "Exchange Rate Amount" numeric NOT NULL,
    "Adjustment Exch_ Rate Amount" numeric NOT NULL,
    "Relational Currency Code" varchar(10) NOT NULL,
    "Relational Exch_ Rate Amount" numeric NOT NULL,
    "Fix Exchange Rate Amount" integer NOT NULL,
    "Relational Adjmt Exch_ Rate Amt" numeric NOT NULL,
    PRIMARY KEY ("Currency Code", "Starting Date")
);
