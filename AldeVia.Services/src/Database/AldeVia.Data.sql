-- AldeVia L-PFR database: schema and seed data (built into the SQLite file AldeVia.Data.dll).

PRAGMA foreign_keys = ON;

BEGIN TRANSACTION;

-- ---------------------------------------------------------------------------
-- Settings, languages, translations, deploy scripts
-- ---------------------------------------------------------------------------

CREATE TABLE ApplicationSettings (
    Id    INTEGER PRIMARY KEY,
    Name  TEXT,
    Value TEXT
);

CREATE TABLE Language (
    Code TEXT NOT NULL PRIMARY KEY
);

CREATE TABLE Translation (
    Key          TEXT NOT NULL,
    LanguageCode TEXT NOT NULL,
    Value        TEXT,
    PRIMARY KEY (Key, LanguageCode)
);

CREATE TABLE DeployScript (
    FileName    TEXT NOT NULL PRIMARY KEY,
    TimeCreated TEXT
);

-- ---------------------------------------------------------------------------
-- Secure elements and their tax rates
-- ---------------------------------------------------------------------------

CREATE TABLE SecureElement (
    Id                   INTEGER PRIMARY KEY AUTOINCREMENT,
    TimeCreated          TEXT,
    Uid                  TEXT,
    Initialized          INTEGER NOT NULL,
    NtpServiceUrl        TEXT,
    TaxCoreConfiguration TEXT,
    VerificationUrl      TEXT,
    TaxCoreApi           TEXT
);

CREATE TABLE TaxRateGroup (
    Id              INTEGER PRIMARY KEY AUTOINCREMENT,
    GroupId         INTEGER NOT NULL,
    ValidFrom       TEXT,
    TimeCreated     TEXT,
    SecureElementId INTEGER NOT NULL REFERENCES SecureElement (Id) ON DELETE CASCADE
);

CREATE TABLE TaxCategory (
    CategoryId     INTEGER PRIMARY KEY AUTOINCREMENT,
    OrderId        INTEGER NOT NULL,
    Name           TEXT,
    CategoryType   INTEGER NOT NULL,
    TaxRateGroupId INTEGER NOT NULL REFERENCES TaxRateGroup (Id) ON DELETE CASCADE
);

CREATE TABLE TaxRate (
    TaxRateId     INTEGER PRIMARY KEY AUTOINCREMENT,
    Label         TEXT,
    Rate          TEXT NOT NULL,
    TaxCategoryId INTEGER NOT NULL REFERENCES TaxCategory (CategoryId) ON DELETE CASCADE
);

-- ---------------------------------------------------------------------------
-- Invoice requests (deleting a row removes everything below it)
-- ---------------------------------------------------------------------------

CREATE TABLE InvoiceRequest (
    Id                     INTEGER PRIMARY KEY AUTOINCREMENT,
    TimeCreated            TEXT,
    DateAndTimeOfIssue     TEXT,
    Cashier                TEXT,
    BuyerId                TEXT,
    BuyerCostCenterId      TEXT,
    InvoiceType            INTEGER NOT NULL,
    TransactionType        INTEGER NOT NULL,
    InvoiceNumber          TEXT,
    ReferentDocumentNumber TEXT,
    ReferentDocumentDT     TEXT
);

CREATE TABLE InvoiceRequestItem (
    Id               INTEGER PRIMARY KEY AUTOINCREMENT,
    InvoiceRequestId INTEGER NOT NULL REFERENCES InvoiceRequest (Id) ON DELETE CASCADE,
    Gtin             TEXT,
    Name             TEXT,
    Quantity         TEXT NOT NULL,
    UnitPrice        TEXT NOT NULL,
    TotalAmount      TEXT NOT NULL
);

CREATE TABLE InvoiceRequestItemLabel (
    Id                   INTEGER PRIMARY KEY AUTOINCREMENT,
    InvoiceRequestItemId INTEGER NOT NULL REFERENCES InvoiceRequestItem (Id) ON DELETE CASCADE,
    Label                TEXT
);

CREATE TABLE InvoiceRequestPayment (
    Id               INTEGER PRIMARY KEY AUTOINCREMENT,
    InvoiceRequestId INTEGER NOT NULL REFERENCES InvoiceRequest (Id) ON DELETE CASCADE,
    Amount           TEXT NOT NULL,
    PaymentType      INTEGER NOT NULL
);

CREATE TABLE InvoiceRequestOptions (
    Id                        INTEGER PRIMARY KEY REFERENCES InvoiceRequest (Id) ON DELETE CASCADE,
    OmitQRCodeGen             TEXT,
    OmitTextualRepresentation TEXT
);

CREATE TABLE InvoiceResponse (
    Id                      INTEGER PRIMARY KEY REFERENCES InvoiceRequest (Id) ON DELETE CASCADE,
    RequestId               TEXT,
    PosInvoiceNumber        TEXT,
    RequestedBy             TEXT,
    SdcDateTime             TEXT,
    InvoiceCounter          TEXT,
    InvoiceCounterExtension TEXT,
    InvoiceNumber           TEXT,
    VerificationUrl         TEXT,
    VerificationQRCode      TEXT,
    Journal                 TEXT,
    SignedBy                TEXT,
    EncryptedInternalData   TEXT,
    Signature               TEXT,
    TotalCounter            INTEGER NOT NULL,
    TransactionTypeCounter  INTEGER NOT NULL,
    TotalAmount             TEXT NOT NULL,
    TaxGroupRevision        INTEGER NOT NULL,
    BusinessName            TEXT,
    Tin                     TEXT,
    LocationName            TEXT,
    Address                 TEXT,
    District                TEXT,
    Mrc                     TEXT,
    Messages                TEXT
);

CREATE TABLE InvoiceResponseItem (
    Id                INTEGER PRIMARY KEY AUTOINCREMENT,
    ClientId          TEXT,
    Amount            TEXT NOT NULL,
    InvoiceResponseId INTEGER NOT NULL REFERENCES InvoiceResponse (Id) ON DELETE CASCADE
);

CREATE TABLE InvoiceResponseTaxItem (
    Id                INTEGER PRIMARY KEY AUTOINCREMENT,
    CategoryOrderId   INTEGER NOT NULL,
    CategoryType      INTEGER NOT NULL,
    Label             TEXT,
    Amount            TEXT NOT NULL,
    Rate              TEXT NOT NULL,
    CategoryName      TEXT,
    InvoiceResponseId INTEGER NOT NULL REFERENCES InvoiceResponse (Id) ON DELETE CASCADE
);

-- Removing a secure element row must not silently drop audit packages that
-- have not reached the tax authority yet, so that reference does not cascade.
CREATE TABLE AuditPackage (
    Id              INTEGER PRIMARY KEY REFERENCES InvoiceRequest (Id) ON DELETE CASCADE,
    Key             TEXT,
    Iv              TEXT,
    Payload         TEXT,
    Status          INTEGER,
    Name            TEXT,
    AuditStatus     INTEGER,
    SecureElementId INTEGER NOT NULL REFERENCES SecureElement (Id)
);

-- ---------------------------------------------------------------------------
-- Indexes (foreign keys and frequent look-ups)
-- ---------------------------------------------------------------------------


-- ---------------------------------------------------------------------------
-- Seed: application settings (Id = ApplicationSettingsType value)
-- ---------------------------------------------------------------------------

INSERT INTO ApplicationSettings (Id, Name, Value) VALUES (1, 'DB - Last script index', '-1');
INSERT INTO ApplicationSettings (Id, Name, Value) VALUES (2, 'DB - Lock time', '');
INSERT INTO ApplicationSettings (Id, Name, Value) VALUES (100, 'Sync - Notify online (minutes)', '5');
INSERT INTO ApplicationSettings (Id, Name, Value) VALUES (200, 'ESDC - Device serial number', '');
INSERT INTO ApplicationSettings (Id, Name, Value) VALUES (201, 'ESDC - Root folder', 'ESDC');
INSERT INTO ApplicationSettings (Id, Name, Value) VALUES (202, 'ESDC - Update URL', '');
INSERT INTO ApplicationSettings (Id, Name, Value) VALUES (300, 'Audit - Interval (minutes)', '60');
INSERT INTO ApplicationSettings (Id, Name, Value) VALUES (400, 'Cleanup - Delete requests older than (days)', '30');
INSERT INTO ApplicationSettings (Id, Name, Value) VALUES (500, 'Email - Host', '');
INSERT INTO ApplicationSettings (Id, Name, Value) VALUES (501, 'Email - Display name', 'AldeVia L-PFR');
INSERT INTO ApplicationSettings (Id, Name, Value) VALUES (502, 'Email - From', 'lpfr@localhost');
INSERT INTO ApplicationSettings (Id, Name, Value) VALUES (503, 'Email - To', '');
INSERT INTO ApplicationSettings (Id, Name, Value) VALUES (504, 'Email - Username', '');
INSERT INTO ApplicationSettings (Id, Name, Value) VALUES (505, 'Email - Password', '');
INSERT INTO ApplicationSettings (Id, Name, Value) VALUES (506, 'Email - Port', '25');

-- ---------------------------------------------------------------------------
-- Seed: languages (the first one is the default culture)
-- ---------------------------------------------------------------------------

INSERT INTO Language (Code) VALUES ('sr-Cyrl-RS');
INSERT INTO Language (Code) VALUES ('sr-Latn-RS');
INSERT INTO Language (Code) VALUES ('en-US');

-- ---------------------------------------------------------------------------
-- Seed: translations (Key = TranslationKey member name)
-- Labels are printed followed by ':' so the values carry no colon.
-- ---------------------------------------------------------------------------

-- Receipt header
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('TaxNumber', 'sr-Cyrl-RS', 'ПИБ');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('TaxNumber', 'sr-Latn-RS', 'PIB');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('TaxNumber', 'en-US', 'TIN');

INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('Company', 'sr-Cyrl-RS', 'Предузеће');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('Company', 'sr-Latn-RS', 'Preduzeće');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('Company', 'en-US', 'Company');

INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('Store', 'sr-Cyrl-RS', 'Место продаје');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('Store', 'sr-Latn-RS', 'Mesto prodaje');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('Store', 'en-US', 'Store');

INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('Address', 'sr-Cyrl-RS', 'Адреса');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('Address', 'sr-Latn-RS', 'Adresa');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('Address', 'en-US', 'Address');

INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('District', 'sr-Cyrl-RS', 'Општина');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('District', 'sr-Latn-RS', 'Opština');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('District', 'en-US', 'District');

INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('Items', 'sr-Cyrl-RS', 'Артикли');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('Items', 'sr-Latn-RS', 'Artikli');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('Items', 'en-US', 'Items');

INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('Label', 'sr-Cyrl-RS', 'Ознака');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('Label', 'sr-Latn-RS', 'Oznaka');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('Label', 'en-US', 'Label');

-- Banner lines
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('ThisIsNotFiscalReceipt', 'sr-Cyrl-RS', 'ОВО НИЈЕ ФИСКАЛНИ РАЧУН');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('ThisIsNotFiscalReceipt', 'sr-Latn-RS', 'OVO NIJE FISKALNI RAČUN');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('ThisIsNotFiscalReceipt', 'en-US', 'THIS IS NOT A FISCAL RECEIPT');

INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('FiscalReceiptStart', 'sr-Cyrl-RS', 'ФИСКАЛНИ РАЧУН');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('FiscalReceiptStart', 'sr-Latn-RS', 'FISKALNI RAČUN');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('FiscalReceiptStart', 'en-US', 'FISCAL RECEIPT');

INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('FiscalReceiptEnd', 'sr-Cyrl-RS', 'КРАЈ ФИСКАЛНОГ РАЧУНА');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('FiscalReceiptEnd', 'sr-Latn-RS', 'KRAJ FISKALNOG RAČUNA');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('FiscalReceiptEnd', 'en-US', 'END OF FISCAL RECEIPT');

-- Request fields
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('Cashier', 'sr-Cyrl-RS', 'Касир');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('Cashier', 'sr-Latn-RS', 'Kasir');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('Cashier', 'en-US', 'Cashier');

INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('BuyerId', 'sr-Cyrl-RS', 'ИД купца');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('BuyerId', 'sr-Latn-RS', 'ID kupca');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('BuyerId', 'en-US', 'Buyer ID');

INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('BuyerCostCenter', 'sr-Cyrl-RS', 'Опционо поље купца');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('BuyerCostCenter', 'sr-Latn-RS', 'Opciono polje kupca');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('BuyerCostCenter', 'en-US', 'Buyer cost center');

INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('PosNumber', 'sr-Cyrl-RS', 'ЕСИР број');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('PosNumber', 'sr-Latn-RS', 'ESIR broj');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('PosNumber', 'en-US', 'POS number');

INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('PosTime', 'sr-Cyrl-RS', 'ЕСИР време');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('PosTime', 'sr-Latn-RS', 'ESIR vreme');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('PosTime', 'en-US', 'POS time');

INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('ReferentDocumentNumber', 'sr-Cyrl-RS', 'Реф. број');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('ReferentDocumentNumber', 'sr-Latn-RS', 'Ref. broj');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('ReferentDocumentNumber', 'en-US', 'Ref. number');

INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('ReferentDocumentDateTime', 'sr-Cyrl-RS', 'Реф. време');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('ReferentDocumentDateTime', 'sr-Latn-RS', 'Ref. vreme');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('ReferentDocumentDateTime', 'en-US', 'Ref. time');

-- Transaction and invoice types (printed together, e.g. 'ПРОМЕТ ПРОДАЈА')
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('TransactionType_Sale', 'sr-Cyrl-RS', 'Продаја');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('TransactionType_Sale', 'sr-Latn-RS', 'Prodaja');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('TransactionType_Sale', 'en-US', 'Sale');

INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('TransactionType_Refund', 'sr-Cyrl-RS', 'Рефундација');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('TransactionType_Refund', 'sr-Latn-RS', 'Refundacija');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('TransactionType_Refund', 'en-US', 'Refund');

INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('InvoiceType_Normal', 'sr-Cyrl-RS', 'Промет');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('InvoiceType_Normal', 'sr-Latn-RS', 'Promet');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('InvoiceType_Normal', 'en-US', 'Normal');

INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('InvoiceType_Proforma', 'sr-Cyrl-RS', 'Предрачун');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('InvoiceType_Proforma', 'sr-Latn-RS', 'Predračun');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('InvoiceType_Proforma', 'en-US', 'Proforma');

INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('InvoiceType_Copy', 'sr-Cyrl-RS', 'Копија');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('InvoiceType_Copy', 'sr-Latn-RS', 'Kopija');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('InvoiceType_Copy', 'en-US', 'Copy');

INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('InvoiceType_Training', 'sr-Cyrl-RS', 'Обука');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('InvoiceType_Training', 'sr-Latn-RS', 'Obuka');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('InvoiceType_Training', 'en-US', 'Training');

INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('InvoiceType_Advance', 'sr-Cyrl-RS', 'Аванс');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('InvoiceType_Advance', 'sr-Latn-RS', 'Avans');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('InvoiceType_Advance', 'en-US', 'Advance');

-- Invoice counter extension letters: the counter uses the Cyrillic letters
-- whatever the receipt language, so all three languages carry the same value.
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('InvoiceTypeAbreviation_Normal', 'sr-Cyrl-RS', 'П');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('InvoiceTypeAbreviation_Normal', 'sr-Latn-RS', 'П');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('InvoiceTypeAbreviation_Normal', 'en-US', 'П');

INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('InvoiceTypeAbreviation_Proforma', 'sr-Cyrl-RS', 'Р');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('InvoiceTypeAbreviation_Proforma', 'sr-Latn-RS', 'Р');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('InvoiceTypeAbreviation_Proforma', 'en-US', 'Р');

INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('InvoiceTypeAbreviation_Copy', 'sr-Cyrl-RS', 'К');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('InvoiceTypeAbreviation_Copy', 'sr-Latn-RS', 'К');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('InvoiceTypeAbreviation_Copy', 'en-US', 'К');

INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('InvoiceTypeAbreviation_Training', 'sr-Cyrl-RS', 'О');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('InvoiceTypeAbreviation_Training', 'sr-Latn-RS', 'О');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('InvoiceTypeAbreviation_Training', 'en-US', 'О');

INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('InvoiceTypeAbreviation_Advance', 'sr-Cyrl-RS', 'А');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('InvoiceTypeAbreviation_Advance', 'sr-Latn-RS', 'А');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('InvoiceTypeAbreviation_Advance', 'en-US', 'А');

-- Item list column headings (40-character line, four columns)
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('Name', 'sr-Cyrl-RS', 'Назив');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('Name', 'sr-Latn-RS', 'Naziv');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('Name', 'en-US', 'Name');

INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('QuanityShort', 'sr-Cyrl-RS', 'Кол.');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('QuanityShort', 'sr-Latn-RS', 'Kol.');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('QuanityShort', 'en-US', 'Qty');

INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('Price', 'sr-Cyrl-RS', 'Цена');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('Price', 'sr-Latn-RS', 'Cena');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('Price', 'en-US', 'Price');

INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('Total', 'sr-Cyrl-RS', 'Укупно');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('Total', 'sr-Latn-RS', 'Ukupno');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('Total', 'en-US', 'Total');

-- Totals
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('TotalPurchase', 'sr-Cyrl-RS', 'Укупан износ');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('TotalPurchase', 'sr-Latn-RS', 'Ukupan iznos');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('TotalPurchase', 'en-US', 'Total amount');

INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('TotalRefund', 'sr-Cyrl-RS', 'Укупна рефундација');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('TotalRefund', 'sr-Latn-RS', 'Ukupna refundacija');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('TotalRefund', 'en-US', 'Total refund');

-- Payment types
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('PaymentType_Other', 'sr-Cyrl-RS', 'Друго безготовинско плаћање');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('PaymentType_Other', 'sr-Latn-RS', 'Drugo bezgotovinsko plaćanje');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('PaymentType_Other', 'en-US', 'Other cashless payment');

INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('PaymentType_Cash', 'sr-Cyrl-RS', 'Готовина');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('PaymentType_Cash', 'sr-Latn-RS', 'Gotovina');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('PaymentType_Cash', 'en-US', 'Cash');

INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('PaymentType_Card', 'sr-Cyrl-RS', 'Платна картица');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('PaymentType_Card', 'sr-Latn-RS', 'Platna kartica');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('PaymentType_Card', 'en-US', 'Payment card');

INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('PaymentType_Check', 'sr-Cyrl-RS', 'Чек');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('PaymentType_Check', 'sr-Latn-RS', 'Ček');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('PaymentType_Check', 'en-US', 'Check');

INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('PaymentType_WireTransfer', 'sr-Cyrl-RS', 'Пренос на рачун');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('PaymentType_WireTransfer', 'sr-Latn-RS', 'Prenos na račun');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('PaymentType_WireTransfer', 'en-US', 'Wire transfer');

INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('PaymentType_Voucher', 'sr-Cyrl-RS', 'Ваучер');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('PaymentType_Voucher', 'sr-Latn-RS', 'Vaučer');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('PaymentType_Voucher', 'en-US', 'Voucher');

INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('PaymentType_MobileMoney', 'sr-Cyrl-RS', 'Инстант плаћање');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('PaymentType_MobileMoney', 'sr-Latn-RS', 'Instant plaćanje');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('PaymentType_MobileMoney', 'en-US', 'Instant payment');

-- Tax table column headings (40-character line, four columns)
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('Title', 'sr-Cyrl-RS', 'Име');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('Title', 'sr-Latn-RS', 'Ime');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('Title', 'en-US', 'Name');

INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('Rate', 'sr-Cyrl-RS', 'Стопа');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('Rate', 'sr-Latn-RS', 'Stopa');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('Rate', 'en-US', 'Rate');

INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('Tax', 'sr-Cyrl-RS', 'Порез');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('Tax', 'sr-Latn-RS', 'Porez');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('Tax', 'en-US', 'Tax');

INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('TotalTaxAmount', 'sr-Cyrl-RS', 'Укупан износ пореза');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('TotalTaxAmount', 'sr-Latn-RS', 'Ukupan iznos poreza');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('TotalTaxAmount', 'en-US', 'Total tax amount');

INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('CurrencyCode', 'sr-Cyrl-RS', 'RSD');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('CurrencyCode', 'sr-Latn-RS', 'RSD');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('CurrencyCode', 'en-US', 'RSD');

-- Fiscal processor data
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('SdcDateTime', 'sr-Cyrl-RS', 'ПФР време');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('SdcDateTime', 'sr-Latn-RS', 'PFR vreme');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('SdcDateTime', 'en-US', 'SDC time');

INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('SdcInvoiceNumber', 'sr-Cyrl-RS', 'ПФР број рачуна');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('SdcInvoiceNumber', 'sr-Latn-RS', 'PFR broj računa');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('SdcInvoiceNumber', 'en-US', 'SDC invoice number');

INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('InvoiceCounter', 'sr-Cyrl-RS', 'Бројач рачуна');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('InvoiceCounter', 'sr-Latn-RS', 'Brojač računa');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('InvoiceCounter', 'en-US', 'Invoice counter');

-- Messages for the POS
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('ErrorPinIsRequired', 'sr-Cyrl-RS', 'Потребно је унети ПИН безбедносног елемента.');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('ErrorPinIsRequired', 'sr-Latn-RS', 'Potrebno je uneti PIN bezbednosnog elementa.');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('ErrorPinIsRequired', 'en-US', 'The secure element PIN is required.');

INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('ErrorCertificateExpired', 'sr-Cyrl-RS', 'Сертификат безбедносног елемента је истекао.');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('ErrorCertificateExpired', 'sr-Latn-RS', 'Sertifikat bezbednosnog elementa je istekao.');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('ErrorCertificateExpired', 'en-US', 'The secure element certificate has expired.');

INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('ErrorUnhandled', 'sr-Cyrl-RS', 'Дошло је до неочекиване грешке. Покушајте поново.');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('ErrorUnhandled', 'sr-Latn-RS', 'Došlo je do neočekivane greške. Pokušajte ponovo.');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('ErrorUnhandled', 'en-US', 'An unexpected error occurred. Please try again.');

INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('ErrorDirectoryNotFound', 'sr-Cyrl-RS', 'Директоријум за аудит није пронађен.');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('ErrorDirectoryNotFound', 'sr-Latn-RS', 'Direktorijum za audit nije pronađen.');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('ErrorDirectoryNotFound', 'en-US', 'The audit directory was not found.');

INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('ErrorUnableToWriteFile', 'sr-Cyrl-RS', 'Није могуће уписати датотеку.');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('ErrorUnableToWriteFile', 'sr-Latn-RS', 'Nije moguće upisati datoteku.');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('ErrorUnableToWriteFile', 'en-US', 'Unable to write the file.');

INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('ErrorNotInitialized', 'sr-Cyrl-RS', 'Картица безбедносног елемента није иницијализована.');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('ErrorNotInitialized', 'sr-Latn-RS', 'Kartica bezbednosnog elementa nije inicijalizovana.');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('ErrorNotInitialized', 'en-US', 'The secure element card is not initialized.');

INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('ErrorLicenseExpired', 'sr-Cyrl-RS', 'Лиценца је истекла.');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('ErrorLicenseExpired', 'sr-Latn-RS', 'Licenca je istekla.');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('ErrorLicenseExpired', 'en-US', 'The license has expired.');

-- Error e-mail
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('EmailSubject', 'sr-Cyrl-RS', 'AldeVia L-PFR: грешка у раду');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('EmailSubject', 'sr-Latn-RS', 'AldeVia L-PFR: greška u radu');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('EmailSubject', 'en-US', 'AldeVia L-PFR: error');

INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('EmailBody', 'sr-Cyrl-RS', 'У раду Л-ПФР-а дошло је до грешке. Детаљи су у наставку.');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('EmailBody', 'sr-Latn-RS', 'U radu L-PFR-a došlo je do greške. Detalji su u nastavku.');
INSERT INTO Translation (Key, LanguageCode, Value) VALUES ('EmailBody', 'en-US', 'An error occurred in the L-PFR. The details follow.');

COMMIT;
