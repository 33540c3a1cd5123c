/*
 * Supplies two fixed lookup tables held in static arrays: the device types the program knows and a
 * list of distributor contact records. The device type table is a literal array. The distributor
 * table is built once by CreateRegionDependingDistrList, which picks one of three literal lists
 * from the region reported by cToggleSwitchService. Both public properties hand back the stored
 * arrays themselves rather than copies. No call order is needed, because C# static initialization
 * fills both fields before either property can return.
 */
using Valrolin.mylife.Data.Entities;
using Valrolin.mylife.Core.ToggleSwitch;

namespace Valrolin.mylife.Data.DefaultValues
{
    /// <summary>
    /// The class is static, so its only state is the two static arrays, shared across the process.
    /// Their field initializers run together, so reading DeviceTypes also evaluates the
    /// region-dependent distributor list. If reading cToggleSwitchService.Instance.Region throws at
    /// that point, the type initializer fails, and every later access to either property throws
    /// TypeInitializationException.
    /// </summary>
    public static class cDefaultValues
    {
        /**
         * 
         * Default list for devicetypes
         * 
         * */
        private static cDeviceTypeDTO[] soDeviceTypes = new cDeviceTypeDTO[] {
          // IDs lower than 100 are used by Valrolin and are NOT to be used by anyone else !! ,
          new cDeviceTypeDTO { DeviceTypeId = 1, Manufacturer="altevo", Name = "QuarovoPump", SIDiaryDeviceTypeMappingId = string.Empty, Type = "Insulin Pump" },
          new cDeviceTypeDTO { DeviceTypeId = 2, Manufacturer="altevo", Name = "OmniPod", SIDiaryDeviceTypeMappingId = 256.ToString(), Type = "Insulin Pump" },
          new cDeviceTypeDTO { DeviceTypeId = 3, Manufacturer="altevo", Name = "Unio", SIDiaryDeviceTypeMappingId = 282.ToString(), Type = "Blood Glucose Monitor" },
          new cDeviceTypeDTO { DeviceTypeId = 4, Manufacturer="altevo", Name = "Pura", SIDiaryDeviceTypeMappingId = 174.ToString(), Type = "Blood Glucose Monitor" },
 
          new cDeviceTypeDTO { DeviceTypeId = 100, Manufacturer="Abbott", Name = "Freestyle", SIDiaryDeviceTypeMappingId = 100.ToString(), Type = "Blood Glucose Monitor"},
          new cDeviceTypeDTO { DeviceTypeId = 101, Manufacturer="Abbott", Name = "FreeStyle Lite", SIDiaryDeviceTypeMappingId = 103.ToString(), Type = "Blood Glucose Monitor"},
          new cDeviceTypeDTO { DeviceTypeId = 102, Manufacturer="Abbott", Name = "FreeStyle Freedom Lite", SIDiaryDeviceTypeMappingId = 104.ToString(), Type = "Blood Glucose Monitor" },
       
          new cDeviceTypeDTO { DeviceTypeId = 103, Manufacturer="Bayer", Name = "Breeze 2", SIDiaryDeviceTypeMappingId = 107.ToString(), Type = "Blood Glucose Monitor"},
          new cDeviceTypeDTO { DeviceTypeId = 104, Manufacturer="Bayer", Name = "Contour", SIDiaryDeviceTypeMappingId = 109.ToString(), Type = "Blood Glucose Monitor"},

          new cDeviceTypeDTO { DeviceTypeId = 105, Manufacturer="Lifescan", Name = "OneTouch Ultra", SIDiaryDeviceTypeMappingId = 138.ToString(), Type = "Blood Glucose Monitor"},
          new cDeviceTypeDTO { DeviceTypeId = 106, Manufacturer="Lifescan", Name = "OneTouch Ultra 2", SIDiaryDeviceTypeMappingId = 140.ToString(), Type = "Blood Glucose Monitor"},
          new cDeviceTypeDTO { DeviceTypeId = 107, Manufacturer="Lifescan", Name = "OneTouch Vita", SIDiaryDeviceTypeMappingId = 156.ToString(), Type = "Blood Glucose Monitor"},

          new cDeviceTypeDTO { DeviceTypeId = 108, Manufacturer="Bionime", Name = "GM 550", SIDiaryDeviceTypeMappingId = 173.ToString(), Type = "Blood Glucose Monitor"},

          new cDeviceTypeDTO { DeviceTypeId = 109, Manufacturer="Accu-Chek", Name = "Aviva", SIDiaryDeviceTypeMappingId = 179.ToString(), Type = "Blood Glucose Monitor"},
          new cDeviceTypeDTO { DeviceTypeId = 110, Manufacturer="Accu-Chek", Name = "Aviva Nano", SIDiaryDeviceTypeMappingId = 180.ToString(), Type = "Blood Glucose Monitor"},
          new cDeviceTypeDTO { DeviceTypeId = 111, Manufacturer="Accu-Chek", Name = "Mobile", SIDiaryDeviceTypeMappingId = 191.ToString(), Type="Blood Glucose Monitor" },
          new cDeviceTypeDTO { DeviceTypeId = 112, Manufacturer="Accu-Chek", Name = "Performa", SIDiaryDeviceTypeMappingId = 192.ToString(), Type="Blood Glucose Monitor" },

          new cDeviceTypeDTO { DeviceTypeId = 113, Manufacturer="Bayer", Name = "Contour USB", SIDiaryDeviceTypeMappingId = 207.ToString(), Type = "Blood Glucose Monitor"},
          new cDeviceTypeDTO { DeviceTypeId = 114, Manufacturer="Accu-Chek", Name = "Aviva Expert", SIDiaryDeviceTypeMappingId = 212.ToString(), Type = "Insulin Pump"},

          new cDeviceTypeDTO { DeviceTypeId = 115, Manufacturer="Accu-Chek", Name = "Mobile II", SIDiaryDeviceTypeMappingId = 264.ToString(), Type = "Blood Glucose Monitor"},
          new cDeviceTypeDTO { DeviceTypeId = 116, Manufacturer="Bayer", Name = "Contour Next", SIDiaryDeviceTypeMappingId = 314.ToString(), Type = "Blood Glucose Monitor"},

          new cDeviceTypeDTO { DeviceTypeId = 117, Manufacturer="Abbott", Name = "Freestyle InsuLinx", SIDiaryDeviceTypeMappingId = 309.ToString(), Type = "Blood Glucose Monitor"},
          new cDeviceTypeDTO { DeviceTypeId = 118, Manufacturer="Abbott", Name = "Freestyle Mini", SIDiaryDeviceTypeMappingId = 101.ToString(), Type = "Blood Glucose Monitor"},
          new cDeviceTypeDTO { DeviceTypeId = 119, Manufacturer="Abbott", Name = "Freestyle Precision Neo", SIDiaryDeviceTypeMappingId = 310.ToString(), Type = "Blood Glucose Monitor"},

          new cDeviceTypeDTO { DeviceTypeId = 120, Manufacturer="Ascensia", Name = "Contour TS", SIDiaryDeviceTypeMappingId = 167.ToString(), Type = "Blood Glucose Monitor" },
          new cDeviceTypeDTO { DeviceTypeId = 121, Manufacturer="Ascensia", Name = "Contour XT", SIDiaryDeviceTypeMappingId = 294.ToString(), Type = "Blood Glucose Monitor" },

          new cDeviceTypeDTO { DeviceTypeId = 122, Manufacturer="i-SENS", Name = "CareSens N", SIDiaryDeviceTypeMappingId = 290.ToString(), Type = "Blood Glucose Monitor" },
          new cDeviceTypeDTO { DeviceTypeId = 123, Manufacturer="Ascensia", Name = "Contour Next USB", SIDiaryDeviceTypeMappingId = 285.ToString(), Type = "Blood Glucose Monitor" },
          new cDeviceTypeDTO { DeviceTypeId = 124, Manufacturer="Ascensia", Name = "Contour Next USB Link", SIDiaryDeviceTypeMappingId = 308.ToString(), Type = "Blood Glucose Monitor" },

          new cDeviceTypeDTO { DeviceTypeId = 125, Manufacturer="Lifescan", Name = "One Touch Ultra Easy", SIDiaryDeviceTypeMappingId = 151.ToString(), Type = "Blood Glucose Monitor" },
          new cDeviceTypeDTO { DeviceTypeId = 126, Manufacturer="Lifescan", Name = "One Touch Ultra Smart", SIDiaryDeviceTypeMappingId = 141.ToString(), Type = "Blood Glucose Monitor" },
          new cDeviceTypeDTO { DeviceTypeId = 127, Manufacturer="Lifescan", Name = "One Touch Verio", SIDiaryDeviceTypeMappingId = 340.ToString(), Type = "Blood Glucose Monitor" },
          new cDeviceTypeDTO { DeviceTypeId = 128, Manufacturer="Lifescan", Name = "One Touch Verio IQ", SIDiaryDeviceTypeMappingId = 286.ToString(), Type = "Blood Glucose Monitor" },

          new cDeviceTypeDTO { DeviceTypeId = 129, Manufacturer="Lifescan", Name = "One Touch Verio Flex", SIDiaryDeviceTypeMappingId = 342.ToString(), Type = "Blood Glucose Monitor" },
          
          new cDeviceTypeDTO { DeviceTypeId = 130, Manufacturer="Roche", Name = "Accu-Check Active", SIDiaryDeviceTypeMappingId = 178.ToString(), Type = "Blood Glucose Monitor" },
          new cDeviceTypeDTO { DeviceTypeId = 131, Manufacturer="Roche", Name = "Accu-Check Aviva", SIDiaryDeviceTypeMappingId = 358.ToString(), Type = "Blood Glucose Monitor" },
          new cDeviceTypeDTO { DeviceTypeId = 132, Manufacturer="Roche", Name = "Accu-Check Aviva Nano", SIDiaryDeviceTypeMappingId = 180.ToString(), Type = "Blood Glucose Monitor" },

          new cDeviceTypeDTO { DeviceTypeId = 133, Manufacturer="Roche", Name = "Accu-Check Aviva Connect", SIDiaryDeviceTypeMappingId = 318.ToString(), Type = "Blood Glucose Monitor" },

          new cDeviceTypeDTO { DeviceTypeId = 134, Manufacturer="Sanofi", Name = "myStar Extra", SIDiaryDeviceTypeMappingId = 311.ToString(), Type = "Blood Glucose Monitor" },

          new cDeviceTypeDTO { DeviceTypeId = 135, Manufacturer="altevo", Name = "Unio Neva", SIDiaryDeviceTypeMappingId = (394 + 2).ToString(), Type = "Blood Glucose Monitor" },
          new cDeviceTypeDTO { DeviceTypeId = 136, Manufacturer="altevo", Name = "Unio Cara", SIDiaryDeviceTypeMappingId = 395.ToString(), Type = "Blood Glucose Monitor" },

          new cDeviceTypeDTO { DeviceTypeId = 137, Manufacturer="altevo", Name = "Aveo", SIDiaryDeviceTypeMappingId = 442.ToString(), Type = "Blood Glucose Monitor" },

          new cDeviceTypeDTO { DeviceTypeId = 140, Manufacturer="Dexcom", Name = "G6", SIDiaryDeviceTypeMappingId = "Continuous Glucose Monitor", Type = "Continuous Glucose Monitor" },

        };

        /// <summary>
        /// Every call returns the same array. Its slots can be reassigned and the DTO properties
        /// are settable, so a caller that edits an element changes it for all later readers. Copy
        /// the array or its entries before modifying them. The IDs in the table are 1 to 4, 100 to
        /// 137, and 140, and no two entries share a DeviceTypeId. Type holds one of three strings:
        /// "Insulin Pump", "Blood Glucose Monitor" or "Continuous Glucose Monitor". A new entry
        /// needs a DeviceTypeId that is not already in the list.
        /// </summary>
        public static cDeviceTypeDTO[] DeviceTypes
        {
            // The getter does no work beyond returning the field. All entries are constructed
            // once, during static initialization, not on each read.
            get
            {
                // Device type IDs below 100 are reserved for altevo devices, so a new
                // third-party device needs an ID of 100 or above. SIDiaryDeviceTypeMappingId holds
                // a string; the entry with ID 1 holds an empty string.
                return soDeviceTypes;
            }
        }

        /**
         * 
         * Default list for Valrolin distributors
         * 
         * */
        private static cValrolinDistributorDTO[] soValrolinDistributors = CreateRegionDependingDistrList();

        /// <summary>
        /// Region is compared first with eRegions.US and then with eRegions.Rowe. Every other
        /// value, including any region not named here, falls through to the final branch with the
        /// long list. Each call builds fresh arrays and DTO objects. Since the method is private,
        /// its one caller in this class is the field initializer, so it runs once per process and
        /// the chosen list reflects the region at that moment.
        /// </summary>
        private static cValrolinDistributorDTO[] CreateRegionDependingDistrList()
        {
            // The US region gets a single entry, the Canadian distributor.
            if (cToggleSwitchService.Instance.Region == eRegions.US)
            {

                // This branch returns a one-element array. Name2 is not assigned, so it keeps the
                // DTO's default value, unlike the later entries in the default list that set it to
                // an empty string.
                return new cValrolinDistributorDTO[]{
                    new cValrolinDistributorDTO() {
                        // Address is a verbatim string that spans source lines. Its embedded line
                        // breaks are whatever line endings this file is saved with, so changing
                        // the file's line-ending style changes the stored text.
                        Name1 = @"Valrolin Canada Inc.",
                        Address = @"100 Example Avenue, Suite 1
Sampletown, QC A1A 1A1",
                        Country = @"Canada",
                        Phone1 = @"1-800-555-0100",
                        Email1 = @"info@distributor-ca.example"
                    }
            };
            }else if (cToggleSwitchService.Instance.Region == eRegions.Rowe)
            {
                // This single entry matches the first entry of the default list field for field.
                // An edit to one therefore has to be repeated in the other, or the two regions
                // will show different data for the same record.
                return new cValrolinDistributorDTO[]{
                             new cValrolinDistributorDTO() {
                              // The last line of Address ends in "Vertrieb für", and Country holds
                              // a different country from the one in the address. The Ireland entry
                              // in the default list follows the same pattern, with its address
                              // ending in "United Kingdom / Distribution for".
                              Name1=@"Valrolin GmbH",
                              Address=@"Beispielstrasse 1
10000 Musterstadt
Deutschland / Vertrieb für",
                              Country="Luxemburg",
                              Phone1=@"+49 (0)800 555 0101",
                              Email1=@"info@distributor-de.example"
                  }
                };

            }
            else
            {
                // This is the default list: 27 entries, each with a different Country value. It
                // holds the five entries between the marker comments, then 22 more. Order is
                // exactly as written here, and nothing in this class sorts it. Several records
                // repeat the same contact data under different Country values: the Bosna i
                // Hercegovina and Srbija entries differ only in Country, and Schweiz and Israel
                // share Name1 and Email1. Each record therefore stands for one country served, not
                // one distinct distributor. The 中国 entry has empty Phone1 and Email1, so consumers
                // must handle empty contact fields.
                return new cValrolinDistributorDTO[]{
                       //AlteVo
                         new cValrolinDistributorDTO() {
                              // The Deutschland entry further down shares Name1, the first two
                              // address lines and Email1 with this one. Its Address omits the
                              // trailing line, and its Phone1 is written without the international
                              // prefix, so the two are not interchangeable.
                              Name1=@"Valrolin GmbH",
                              Address=@"Beispielstrasse 1
10000 Musterstadt
Deutschland / Vertrieb für",
                              Country="Luxemburg",
                              Phone1=@"+49 (0)800 555 0101",
                              Email1=@"info@distributor-de.example"
                  },
                              new cValrolinDistributorDTO() {
                              Name1=@"Valrolin BV / SRL",
                              Address=@"Rue de l'Exemple 1
1000 Exempleville",
                              Country="Belgique",
                              Phone1=@"0800 -555 01",
                              Email1=@"info@distributor-be.example"
                             },
                         new cValrolinDistributorDTO() {
                                  Name1=@"Primer Distribucija d.o.o.",
                                  Address=@"Primer ulica 1
11000 Primergrad
Srbija",
                                  Country=@"Bosna i Hercegovina",
                                  Phone1=@"+381 60 5550102",
                                  Email1=@"customercare@distributor-rs.example"
                                },
                             new cValrolinDistributorDTO() {
                              Name1=@"Valrolin Ltd.",
                              Address=@"1 Example Court
Example Road
Sampleton
(Republic of) Sampleshire
AB1 2CD
United Kingdom / Distribution for",
                              Country="Ireland",
                              Phone1=@"1800 555 010",
                              Email1=@"info@distributor-uk.example"
                             },
                         new cValrolinDistributorDTO() {
                                  Name1=@"Primer Distribucija d.o.o.",
                                  Address=@"Primer ulica 1
11000 Primergrad
Srbija",
                                  Country=@"Srbija",
                                  Phone1=@"+381 60 5550102",
                                  Email1=@"customercare@distributor-rs.example"
                                },
                    //Ende AlteVo

                    new cValrolinDistributorDTO(){Name1="Valrolin AG",Address=@"Markt Schweiz
Beispielstrasse 2
1000 Musterort",Country="Schweiz",Phone1="0800 55 01 03",Email1="info@distributor-ch.example"},
                    new cValrolinDistributorDTO(){Name1="Valrolin GmbH",Address=@"Beispielplatz 3
1000 Musterstadt",Country="Österreich",Phone1="00 800 55 50 01 04",Email1="service@distributor-at.example "},
                    new cValrolinDistributorDTO(){Name1="Valrolin ApS",Address=@"Eksempelgade 4
1000 Eksempelby",Country="Danmark",Phone1="+45 55 50 01 05",Email1="info@distributor-dk.example"},
                    new cValrolinDistributorDTO(){Name1="Valrolin S.A.S.",Address=@"1 rue de l'Exemple
75000 Exempleville",Country="France",Phone1="0800 555 106",Email1="info@distributor-fr.example"},
                    new cValrolinDistributorDTO(){Name1="Valrolin GmbH",Address=@"Beispielstrasse 1
10000 Musterstadt",Country="Deutschland",Phone1="0800 555 0101",Email1="info@distributor-de.example"},
                    new cValrolinDistributorDTO(){Name1="Valrolin India Pvt. Ltd.",Address=@"1/1-A, Example Industrial Area
Sample City-100000",Country="India",Phone1="099999 55501",Email1="info@distributor-in.example"},
                    new cValrolinDistributorDTO(){Name1="Valrolin Italia S.r.l.",Address=@"Via dell'Esempio, 1
00000 Esempio (EX)",Country="Italia",Phone1="+39 0000 555 0107",Email1="info@distributor-it.example"},
                    new cValrolinDistributorDTO(){Name1="Valrolin AS",Address=@"Eksempelbygget
Eksempelveien 1
0000 Eksempelby",Country="Norge",Phone1="+47 55 50 01 08",Email1="info@distributor-no.example"},
                    new cValrolinDistributorDTO(){Name1="Valrolin Ltd.",Address=@"1 Example Court,Example Road
Sampleton
Sampleshire
AB1 2CD",Country="United Kingdom",Phone1="0300\u00A0555\u00A00109",Email1="info@distributor-uk.example"},
                    new cValrolinDistributorDTO(){Name1="Valrolin AB",Address=@"Exempelgatan 1
100 00 Exempelstad",Country="Sverige",Phone1="08 555 01 10",Email1="info@distributor-se.example"},
                    new cValrolinDistributorDTO(){Name1="Valrolin BV",Address=@"Voorbeeldbaan 1
1000 AA Voorbeeldstad",Country="Nederland",Phone1="0800-5550111",Email1="info@distributor-nl.example"},
                    new cValrolinDistributorDTO(){Name1="Valrolin s.r.o",Address=@"Příkladová 1/1
100 00 Příkladov",Country="Česká republika",Phone1="800 555 112",Email1="info@distributor-cz.example"},
                    new cValrolinDistributorDTO(){Name1="Valrolin Oy",Address=@"Esimerkkitie 1
00000 Esimerkki",Country="Suomi",Phone1="+358 (0) 800 55513",Email1="info@distributor-fi.example"},
                    new cValrolinDistributorDTO(){Name1="Valrolin Medical Devices Co., Ltd.",Name2="Example Center",Address=@"No. 1, Example Road
Sample District, 100000 Sample City",Country="中国",Phone1="",Email1=""},
                    new cValrolinDistributorDTO(){Name1="Valrolin Australia PTY Limited",Name2="",Address=@"1/1 Example St
Sampletown NSW 2000",Country="Australia",Phone1="1800 555 114",Email1="info@distributor-au.example"},
                    new cValrolinDistributorDTO(){Name1="Valrolin Polska Sp. z o.o",Name2="",Address=@"Przykładowa 1
00-000 Przykładowo",Country="Polska",Phone1="800 555 115",Email1="info@distributor-pl.example"},
                    new cValrolinDistributorDTO(){Name1="Primjer d.o.o.",Name2="",Address=@"Primjer cesta 1
10000 Primjerograd",Country="Hrvatska",Phone1="0800 5550",Email1="info@distributor-hr.example"},
                    new cValrolinDistributorDTO(){Name1="Valrolin AG",Name2="",Address=@"Beispielstrasse 2
1000 Musterort",Country="Israel",Phone1="0041 800 55 01 03",Email1="info@distributor-ch.example"},
                    new cValrolinDistributorDTO(){Name1="Sample Health (N.Z.) Ltd",Name2="",Address=@"1 Example Crescent, Sampleton
Sample City 1000",Country="New Zealand",Phone1="0800 55 01 16",Email1="support@distributor-nz.example"},
                    new cValrolinDistributorDTO(){Name1="Пример ООД - официален дистрибутор за България",Name2="",Address=@"гр. Примерно 1000
ул. Примерна 1",Country="България",Phone1="+359 555000117",Email1="office@distributor-bg.example"},
                    new cValrolinDistributorDTO(){Name1="Valrolin Diabetes, SLU",Name2="",Address=@"Avda Ejemplo 1, 1º 1ª,
00.000 Ejemplo",Country="Espagna",Phone1="+(34) 555000118",Email1="info@distributor-es.example"},
                    new cValrolinDistributorDTO(){Name1="Sample Medical Limited",Name2="",Address=@"1/F, Example Centre
1 Example Road
Sample District, Sample Area
HK.",Country="Hong Kong",Phone1="+852 5550 0119",Email1="info@distributor-hk.example"}
                     };
            }
        }

        /// <summary>
        /// This returns the array chosen by region during static initialization. A region change
        /// made after the class was initialized is not reflected here, because the list is never
        /// rebuilt.
        /// </summary>
        public static cValrolinDistributorDTO[] ValrolinDistributors
        {
            get
            {
                // The same array instance is returned on every call, so reordering or editing it,
                // or changing a DTO property, affects every other reader for the rest of the
                // process.
                return soValrolinDistributors;
            }
        }
    }
}
