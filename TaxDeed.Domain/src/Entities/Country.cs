/*
 * Turns a country name into a link to the international postage calculator at ircalc.usps.gov,
 * using a built-in table of five-digit country codes. GetLinkByName checks the name and passes it
 * to GetCountryByName. That method searches the list that GetCountries builds by splitting the raw
 * text from GetList into Country objects, and MailLink then turns the matching code into the final
 * URL. No state is kept between calls: each lookup rebuilds the whole list from the string
 * literal, so the methods can be called in any order and from any number of callers without setup.
 */
using System;
using System.Collections.Generic;
using TaxDeed.Infrastructure.CrossCutting.Utilities;

namespace TaxDeed.Domain.Entities
{
    /// <summary>
    /// Country row parsed from the built-in pipe-separated list in GetList; CountryCode is the
    /// value passed as the country query parameter of the mailing calculator link.
    /// </summary>
    public class Country
    {
        /// <summary>
        /// Filled by GetCountries with the trimmed text after the '|' of a row, for example "Congo,
        /// Republic of the" or "Alberta (Canada)". GetCountryByName compares it against the
        /// caller's input after trimming and lowering both sides. A stored name's exact casing and
        /// spacing therefore do not matter to lookups, but its words and punctuation must match.
        /// </summary>
        public string CountryName
        { get; set; }
        /// <summary>
        /// Kept as a string so five-digit codes with leading zeros, such as "00000" for United
        /// States, survive unchanged.
        /// </summary>
        public string CountryCode
        { get; set; }

        /// <summary>
        /// Builds the calculator link for this country. The code is appended as-is with no URL
        /// encoding. Every code in GetList is digits only, so the query stays well formed. For code
        /// 10054 the result ends with "country=10054&amp;m=1&amp;p=0&amp;o=1".
        /// </summary>
        public string MailLink()
        {
            // Plain string concatenation, so a null CountryCode contributes nothing and yields
            // "...?country=&m=1&p=0&o=1" rather than an exception. The three trailing parameters
            // are fixed and are identical for every country. Only the country value varies between
            // links.
            return "http://ircalc.usps.gov/MailServices.aspx?country=" + CountryCode + "&m=1&p=0&o=1";
        }


        /// <summary>
        /// Resolves a country name to its calculator link. An empty name, or one that matches no
        /// row, gives the calculator's base address instead of a per-country link, so callers
        /// always get a usable URL.
        /// </summary>
        public static string GetLinkByName(string name)
        {
            // Starting from null lets one check below handle both failure paths: a name that is
            // skipped as empty and a name that finds no row.
            Country c = null;
            // The lookup is skipped when IsEmpty reports the name as empty, and c stays null.
            if (!name.IsEmpty())
            {
                // This call parses the full table again on every lookup, since GetCountryByName
                // calls GetCountries, which calls GetList. For example, "canada" trims and lowers
                // to the same key as the row "10054|Canada", so c becomes that row.
                c = GetCountryByName(name);

            }
            // Both an empty name and an unknown name arrive here with c still null.
            if (c == null)
            {
                // The fallback is the calculator's bare host address with no path or query string.
                // Callers receive a link even when no country could be resolved, but cannot tell
                // the fallback apart from a match except by comparing strings.
                return "http://ircalc.usps.gov";
            }
            // c is non-null here, so its code comes from a row of the table. For the input
            // "Canada" the result is the calculator URL with "country=10054" followed by the fixed
            // parameters.
            return c.MailLink();
        }
        /// <summary>
        /// Linear, case-insensitive search over a freshly built list, so every call parses the
        /// whole of GetList again. Returns null when nothing matches.
        /// </summary>
        public static Country GetCountryByName(string name)
        {
            // The first match wins. "United States" appears twice in GetList, both with code
            // 00000, so which row is returned makes no difference.
            foreach (var c in GetCountries())
            {
                // Both sides are passed through NullSafeTrim and ToLower, so "  canada " and
                // "Canada" match the same row. ToLower uses the current culture.
                if (c.CountryName.NullSafeTrim().ToLower() == name.NullSafeTrim().ToLower())
                {
                    // The returned object belongs to a list built only for this call. A caller may
                    // change its name or code without affecting any later lookup.
                    return c;
                }
            }
            // Reached when every row has been compared and none matched, for example a misspelled
            // name or one written in a form the table does not use. GetLinkByName turns this null
            // into the base calculator address.
            return null;
        }
        /// <summary>
        /// Parses GetList into a new list on every call. The result is not cached, so callers may
        /// change the returned list without affecting later calls.
        /// </summary>
        public static List<Country> GetCountries()
        {
            // A new list is created on each call, so the result is never shared between callers.
            var countries = new List<Country>();
            // Declared once outside the loop but assigned a fresh object for each accepted row, so
            // every element in the list is a separate instance.
            Country c;
            // Rows are split on both carriage return and line feed, so CRLF and LF-only line
            // ends in the literal in GetList both work. The empty rows left between a CR and LF
            // are skipped below. Indentation left on a row is removed by the NullSafeTrim calls.
            var rawCountries = GetList().Split(new[] { '\r', '\n' });
            // Rows are visited in the order they appear in the literal. The resulting list is
            // therefore mostly alphabetical, with "United States" both first and again near the
            // end. Both entries are kept, so the list contains two Country objects with the same
            // name and code.
            foreach (string cStr in rawCountries)
            {
                // A well-formed row is "code|name". Country names contain commas and parentheses
                // but never '|', so a valid row splits into exactly two parts.
                var items = cStr.Split('|');
                // Rows that do not split into exactly two parts, such as blank rows or rows with
                // an extra '|', are skipped silently rather than raising an error.
                if (items != null && items.Length == 2)
                {
                    // A separate instance per row keeps later edits to one entry from showing up
                    // in another.
                    c = new Country();
                    // Trimming drops the leading newline and indentation that come from the
                    // verbatim literal's layout.
                    c.CountryCode = items[0].NullSafeTrim();
                    // Trimming also matters for the last row: it ends directly at the closing
                    // quote, so it has no trailing break, while every earlier row carries leading
                    // spaces from the literal. For the row "
                    // 10054|Canada", items[0] trims to "10054" and items[1] is already "Canada".
                    c.CountryName = items[1].NullSafeTrim();
                    // Only rows that passed the two-part check reach this point, so the list
                    // length equals the number of well-formed rows. Blank fragments from line
                    // breaks are not counted.
                    countries.Add(c);
                }
            }
            // The list may contain duplicate names, as with "United States". Callers that need
            // unique names must remove duplicates themselves. GetCountryByName does not need to,
            // because it stops at the first match.
            return countries;
        }
        /// <summary>
        /// Raw country table, one "code|name" row per line. The indentation is part of the string
        /// and is trimmed away by GetCountries. Names are lookup keys for GetCountryByName, so
        /// changing a name's spelling changes which input strings resolve to a link.
        /// </summary>
        public static string GetList()
        {
            // Verbatim string, so the line breaks and leading spaces are kept exactly as they
            // appear in the source file.
            var s = @"00000|United States
                            10440|Abu Dhabi (United Arab Emirates)
                            10345|Admiralty Islands (Papua New Guinea)
                            10000|Afghanistan
                            10314|Aitutaki, Cook Islands (New Zealand)
                            10441|Ajman (United Arab Emirates)
                            10110|Aland Island (Finland)
                            10001|Albania
                            12000|Alberta (Canada)
                            10140|Alderney (Channel Islands) (Great Britain and Northern Ireland)
                            10002|Algeria
                            10388|Alhucemas (Spain)
                            10309|Alofi Island (New Caledonia)
                            10450|American Samoa
                            10193|Andaman Islands (India)
                            10003|Andorra
                            10004|Angola
                            10005|Anguilla
                            10068|Anjouan (Comoros)
                            10097|Annobon Island (Equatorial Guinea)
                            12140|Antigua (Antigua and Barbuda)
                            10006|Antigua and Barbuda
                            10009|Argentina
                            10010|Armenia
                            10011|Aruba
                            10012|Ascension
                            10152|Astypalaia (Greece)
                            10505|Atafu (Western Samoa)
                            12026|Atiu, Cook Islands (New Zealand)
                            10013|Australia
                            10026|Austria
                            10315|Avarua (New Zealand)
                            10027|Azerbaijan
                            10359|Azores (Portugal)
                            10028|Bahamas
                            10029|Bahrain
                            10389|Balearic Islands (Spain)
                            10342|Baluchistan (Pakistan)
                            10030|Bangladesh
                            10496|Banks Island (Vanuatu)
                            10031|Barbados
                            10007|Barbuda (Antigua and Barbuda)
                            10171|Barthelemy (Guadeloupe)
                            10032|Belarus
                            10033|Belgium
                            10034|Belize
                            10036|Benin
                            10038|Bermuda
                            10039|Bhutan
                            10346|Bismark Archipelago (Papua New Guinea)
                            10040|Bolivia
                            10299|Bonaire (Netherlands Antilles)
                            10118|Borabora (French Polynesia)
                            10200|Borneo (Indonesia)
                            10041|Bosnia-Herzegovina
                            10042|Botswana
                            10347|Bougainville (Papua New Guinea)
                            10366|Bourbon (Reunion)
                            10043|Brazil
                            12001|British Columbia (Canada)
                            10184|British Guiana (Guyana)
                            10035|British Honduras (Belize)
                            10044|British Virgin Islands
                            10045|Brunei Darussalam
                            10348|Buka (Papua New Guinea)
                            10046|Bulgaria
                            10047|Burkina Faso
                            10048|Burma
                            10050|Burundi
                            10434|Caicos Islands (Turks and Caicos Islands)
                            10051|Cambodia
                            10053|Cameroon
                            10054|Canada
                            10390|Canary Islands (Spain)
                            10225|Canton Island (Kiribati)
                            10057|Cape Verde
                            10058|Cayman Islands
                            10059|Central African Republic
                            10391|Ceuta (Spain)
                            10397|Ceylon (Sri Lanka)
                            10060|Chad
                            10392|Chaferinas Islands (Spain)
                            10153|Chalki (Greece)
                            10141|Channel Islands (Jersey, Guernsey, Alderney and Sark) (Great Britain and Northern Ireland)
                            10062|Chile
                            10063|China
                            10452|Christiansted, US Virgin Islands
                            10014|Christmas Island (Australia)
                            10226|Christmas Island (Kiribati)
                            10453|Chuuk, Micronesia
                            10015|Cocos Island (Australia)
                            10067|Colombia
                            10069|Comoros
                            10073|Congo, Democratic Republic of the
                            10072|Congo, Republic of the
                            10316|Cook Islands (New Zealand)
                            10098|Corisco Island (Equatorial Guinea)
                            10112|Corsica (France)
                            10080|Costa Rica
                            10081|Cote d Ivoire
                            10154|Crete (Greece)
                            10082|Croatia
                            10083|Cuba
                            10280|Cumino Island (Malta)
                            10300|Curacao (Netherlands Antilles)
                            10243|Cyjrenaica (Libya)
                            10085|Cyprus
                            10086|Czech Republic
                            10037|Dahomey (Benin)
                            10194|Damao (India)
                            10317|Danger Islands (New Zealand)
                            10087|Denmark
                            10172|Desirade Island (Guadeloupe)
                            10195|Diu (India)
                            10088|Djibouti
                            10155|Dodecanese Islands (Greece)
                            10363|Doha (Qatar)
                            10091|Dominica
                            10092|Dominican Republic
                            10442|Dubai (United Arab Emirates)
                            10201|East Timor (Timor-Leste, Democratic Republic of)
                            10456|Ebeye, Marshall Islands
                            10093|Ecuador
                            10094|Egypt
                            10209|Eire (Ireland)
                            10095|El Salvador
                            10436|Ellice Islands (Tuvalu)
                            10099|Elobey Islands (Equatorial Guinea)
                            10227|Enderbury Island (Kiribati)
                            10142|England (Great Britain and Northern Ireland)
                            10100|Equatorial Guinea
                            10103|Eritrea
                            10104|Estonia
                            10105|Ethiopia
                            10506|Fakaofo (Western Samoa)
                            10106|Falkland Islands
                            10228|Fanning Island (Kiribati)
                            10108|Faroe Islands
                            10101|Fernando Po (Equatorial Guinea)
                            10244|Fezzan (Libya)
                            10109|Fiji
                            10111|Finland
                            10414|Formosa (Taiwan)
                            10113|France
                            10458|Frederiksted, US Virgin Islands
                            10117|French Guiana
                            10119|French Oceania (French Polynesia)
                            10120|French Polynesia
                            10089|French Somaliland (Djibouti)
                            10090|French Territory of the Afars and Issas (Djibouti)
                            10173|French West Indies (Guadeloupe)
                            12002|French West Indies (Martinique)
                            10426|Friendly Islands (Tonga)
                            10443|Fujairah (United Arab Emirates)
                            10503|Futuna (Wallis and Futuna Islands)
                            10134|Gabon
                            10135|Gambia
                            10121|Gambier (French Polynesia)
                            10136|Georgia, Republic of
                            10137|Germany
                            10138|Ghana
                            10139|Gibraltar
                            10229|Gilbert Islands (Kiribati)
                            10196|Goa (India)
                            10281|Gozo Island (Malta)
                            10070|Grand Comoro (Comoros)
                            10143|Great Britain and Northern Ireland
                            10156|Greece
                            10169|Greenland
                            10170|Grenada
                            10407|Grenadines (Saint Vincent and the Grenadines)
                            10174|Guadeloupe
                            10459|Guam
                            10181|Guatemala
                            10144|Guernsey (Channel Islands) (Great Britain and Northern Ireland)
                            10182|Guinea
                            10183|Guinea-Bissau
                            10185|Guyana
                            10064|Hainan Island (China)
                            10186|Haiti
                            10220|Hashemite Kingdom (Jordan)
                            10318|Hervey, Cook Islands (New Zealand)
                            10122|Hivaoa (French Polynesia)
                            10297|Holland (Netherlands)
                            10187|Honduras
                            10189|Hong Kong
                            10123|Huahine (French Polynesia)
                            10310|Huan Island (New Caledonia)
                            10191|Hungary
                            10192|Iceland
                            10197|India
                            10202|Indonesia
                            10206|Iran
                            10208|Iraq
                            10210|Ireland
                            10203|Irian Barat (Indonesia)
                            10145|Isle of Man (Great Britain and Northern Ireland)
                            10311|Isle of Pines (New Caledonia)
                            10084|Isle of Pines, West Indies (Cuba)
                            10211|Israel
                            12077|Issas (Djibouti)
                            10212|Italy
                            12312|Ivory Coast (Cote d Ivoire)
                            10213|Jamaica
                            10214|Japan
                            10146|Jersey (Channel Islands) (Great Britain and Northern Ireland)
                            10259|Johore (Malaysia)
                            10221|Jordan
                            10157|Kalymnos (Greece)
                            10052|Kampuchea (Cambodia)
                            10158|Karpathos (Greece)
                            10159|Kassos (Greece)
                            10160|Kastellorizon (Greece)
                            10223|Kazakhstan
                            10260|Kedah (Malaysia)
                            10016|Keeling Islands (Australia)
                            10261|Kelantan (Malaysia)
                            10224|Kenya
                            10462|Kingshill, US Virgin Islands
                            10230|Kiribati
                            10232|Korea, Democratic Peoples Republic of (North Korea)
                            10234|Korea, Republic of (South Korea)
                            10463|Koror (Palau)
                            10161|Kos (Greece)
                            12317|Kosovo, Republic of
                            10464|Kosrae, Micronesia
                            10190|Kowloon (Hong Kong)
                            10236|Kuwait
                            10465|Kwajalein, Marshall Islands
                            10237|Kyrgyzstan
                            10055|Labrador (Canada)
                            10262|Labuan (Malaysia)
                            10238|Laos
                            10239|Latvia
                            10240|Lebanon
                            10162|Leipsos (Greece)
                            10163|Leros (Greece)
                            10175|Les Saints Island (Guadeloupe)
                            10241|Lesotho
                            10242|Liberia
                            10245|Libya
                            10247|Liechtenstein
                            10248|Lithuania
                            10017|Lord Howe Island (Australia)
                            10312|Loyalty Islands (New Caledonia)
                            10249|Luxembourg
                            10250|Macao
                            10251|Macau (Macao)
                            10252|Macedonia, Republic of
                            10253|Madagascar
                            10360|Madeira Islands (Portugal)
                            10466|Majuro, Marshall Islands
                            10263|Malacca (Malaysia)
                            10254|Malagasy Republic (Madagascar)
                            10256|Malawi
                            10264|Malaya (Malaysia)
                            10265|Malaysia
                            10278|Maldives
                            10279|Mali
                            10282|Malta
                            10319|Manahiki (New Zealand)
                            10065|Manchuria (China)
                            12006|Manitoba (Canada)
                            10467|Manua Islands, American Samoa
                            10176|Marie Galante (Guadeloupe)
                            10124|Marquesas Islands (French Polynesia)
                            10468|Marshall Islands, Republic of the
                            10283|Martinique
                            10284|Mauritania
                            10285|Mauritius
                            10115|Mayotte (France)
                            10393|Melilla (Spain)
                            10287|Mexico
                            10469|Micronesia, Federated States of
                            10404|Miquelon (Saint Pierre and Miquelon)
                            10071|Moheli (Comoros)
                            10288|Moldova
                            10116|Monaco (France)
                            10289|Mongolia
                            12316|Montenegro
                            10290|Montserrat
                            10125|Moorea (French Polynesia)
                            10291|Morocco
                            10292|Mozambique
                            10340|Muscat (Oman)
                            10049|Myanmar (Burma)
                            10293|Namibia
                            10215|Nansil Islands (Japan)
                            10295|Nauru
                            10266|Negri Sembilan (Malaysia)
                            10296|Nepal
                            10298|Netherlands
                            10301|Netherlands Antilles
                            10302|Netherlands West Indies (Netherlands Antilles)
                            10399|Nevis (Saint Christopher and Nevis)
                            10349|New Britain (Papua New Guinea)
                            12011|New Brunswick (Canada)
                            10313|New Caledonia
                            10350|New Hanover (Papua New Guinea)
                            10497|New Hebrides (Vanuatu)
                            10351|New Ireland (Papua New Guinea)
                            10018|New South Wales (Australia)
                            10324|New Zealand
                            10056|Newfoundland (Canada)
                            10335|Nicaragua
                            10336|Niger
                            10337|Nigeria
                            10164|Nissiros (Greece)
                            10325|Niue (New Zealand)
                            10019|Norfolk Island (Australia)
                            10267|North Borneo (Malaysia)
                            10233|North Korea (Korea, Democratic People's Republic of)
                            10147|Northern Ireland (Great Britain and Northern Ireland)
                            10473|Northern Mariana Islands, Commonwealth of
                            12012|Northwest Territory (Canada)
                            10338|Norway
                            12013|Nova Scotia (Canada)
                            10126|Nukahiva (French Polynesia)
                            10507|Nukunonu (Western Samoa)
                            10257|Nyasaland (Malawi)
                            10231|Ocean Island (Kiribati)
                            10217|Okinawa (Japan)
                            10341|Oman
                            12014|Ontario (Canada)
                            10474|Pago Pago, American Samoa
                            10268|Pahang (Malaysia)
                            10343|Pakistan
                            10475|Palau
                            10326|Palmerston, Avarua (New Zealand)
                            10344|Panama
                            10352|Papua New Guinea
                            10353|Paraguay
                            10327|Parry, Cook Islands (New Zealand)
                            10165|Patmos (Greece)
                            10420|Pemba (Tanzania)
                            10269|Penang (Malaysia)
                            10415|Penghu Islands (Taiwan)
                            10394|Penon de Velez de la Gomera (Spain)
                            10328|Penrhyn, Tongareva (New Zealand)
                            10270|Perak (Malaysia)
                            10271|Perlis (Malaysia)
                            10207|Persia (Iran)
                            10354|Peru
                            10416|Pescadores Islands (Taiwan)
                            10177|Petite Terre (Guadeloupe)
                            10355|Philippines
                            10356|Pitcairn Island
                            10477|Pohnpei, Micronesia
                            10357|Poland
                            10362|Portugal
                            12015|Prince Edward Island (Canada)
                            10272|Province Wellesley (Malaysia)
                            10478|Puerto Rico
                            10329|Pukapuka (New Zealand)
                            10364|Qatar
                            12016|Quebec (Canada)
                            10020|Queensland (Australia)
                            10417|Quemoy (Taiwan)
                            10127|Raiatea (French Polynesia)
                            10330|Rakaanga (New Zealand)
                            10128|Rapa (French Polynesia)
                            10331|Rarotonga, Cook Islands (New Zealand)
                            10444|Ras al Kaimah (United Arab Emirates)
                            10008|Redonda (Antigua and Barbuda)
                            10367|Reunion
                            10515|Rhodesia (Zimbabwe)
                            10102|Rio Muni (Equatorial Guinea)
                            10166|Rodos (Greece)
                            10286|Rodrigues (Mauritius)
                            10368|Romania
                            10480|Rota, Northern Mariana Islands
                            10369|Russia
                            10370|Rwanda
                            10303|Saba (Netherlands Antilles)
                            10273|Sabah (Malaysia)
                            12019|Saint Barthelemy (Guadeloupe)
                            10178|Saint Bartholomew (Guadeloupe)
                            10400|Saint Christopher and Nevis
                            10481|Saint Croix, US Virgin Islands
                            10304|Saint Eustatius (Netherlands Antilles)
                            10402|Saint Helena
                            10482|Saint John, US Virgin Islands
                            10401|Saint Kitts (Saint Christopher and Nevis)
                            10403|Saint Lucia
                            10305|Saint Maarten (Dutch) (Netherlands Antilles)
                            10179|Saint Martin (French) (Guadeloupe)
                            10405|Saint Pierre and Miquelon
                            10483|Saint Thomas, US Virgin Islands
                            10406|Saint Vincent and the Grenadines
                            12017|Sainte Marie de Madagascar (Madagascar)
                            10484|Saipan, Northern Mariana Islands
                            10096|Salvador (El Salvador)
                            10451|Samoa, American
                            10371|San Marino
                            10381|Santa Cruz Islands (Solomon Island)
                            10372|Sao Tome and Principe
                            10274|Sarawak (Malaysia)
                            10148|Sark (Channel Islands) (Great Britain and Northern Ireland)
                            12018|Saskatchewan (Canada)
                            10373|Saudi Arabia
                            10332|Savage Island, Niue (New Zealand)
                            10508|Savaii Island (Western Samoa)
                            10149|Scotland (Great Britain and Northern Ireland)
                            10275|Selangor (Malaysia)
                            10374|Senegal
                            12313|Serbia, Republic of
                            10376|Seychelles
                            10445|Sharja (United Arab Emirates)
                            10218|Shikoku (Japan)
                            10423|Siam (Thailand)
                            10377|Sierra Leone
                            10198|Sikkim (India)
                            10378|Singapore
                            10379|Slovak Republic (Slovakia)
                            10380|Slovenia
                            10129|Society Islands (French Polynesia)
                            10382|Solomon Islands
                            10383|Somali Democratic Republic (Somalia)
                            10384|Somalia
                            10385|Somaliland (Somalia)
                            10386|South Africa
                            10021|South Australia (Australia)
                            10107|South Georgia (Falkland Islands)
                            10235|South Korea (Korea, Republic of)
                            10294|South-West Africa (Namibia)
                            10395|Spain
                            10339|Spitzbergen (Norway)
                            10398|Sri Lanka
                            10408|Sudan
                            10409|Suriname
                            10333|Suwarrow Islands (New Zealand)
                            10486|Swain's Island, American Samoa
                            10188|Swan Islands (Honduras)
                            10410|Swaziland
                            10411|Sweden
                            10412|Switzerland
                            10167|Symi (Greece)
                            10413|Syrian Arab Republic (Syria)
                            10130|Tahaa (French Polynesia)
                            10131|Tahiti (French Polynesia)
                            10418|Taiwan
                            10419|Tajikistan
                            10421|Tanzania
                            10022|Tasmania (Australia)
                            10061|Tchad (Chad)
                            10424|Thailand
                            10023|Thursday Island (Australia)
                            10066|Tibet (China)
                            10168|Tilos (Greece)
                            10204|Timor (Indonesia)
                            10517|Timor-Leste, Democratic Republic of
                            10487|Tinian, Northern Mariana Islands
                            10428|Tobago (Trinidad and Tobago)
                            10425|Togo
                            10509|Tokelau (Union Group) (Western Samoa)
                            10427|Tonga
                            10334|Tongareva (New Zealand)
                            10219|Tori Shima (Japan)
                            10498|Torres Island (Vanuatu)
                            10222|Trans-Jordan, Hashemite Kingdom (Jordan)
                            10387|Transkei (South Africa)
                            10276|Trengganu (Malaysia)
                            10429|Trinidad and Tobago
                            10246|Tripolitania (Libya)
                            10430|Tristan da Cunha
                            10446|Trucial States (United Arab Emirates)
                            10132|Tuamotou (French Polynesia)
                            10133|Tubuai (French Polynesia)
                            10431|Tunisia
                            10432|Turkey
                            10433|Turkmenistan
                            10435|Turks and Caicos Islands
                            10489|Tutuila Island, American Samoa
                            10437|Tuvalu
                            10438|Uganda
                            10439|Ukraine
                            10447|Umm al Quaiwain (United Arab Emirates)
                            10365|Umm Said (Qatar)
                            10510|Union Group (Western Samoa)
                            10448|United Arab Emirates
                            10150|United Kingdom (Great Britain and Northern Ireland)
                            10491|United Nations, New York
                            00000|United States
                            10511|Upolu Island (Western Samoa)
                            10449|Uruguay
                            10495|Uzbekistan
                            10499|Vanuatu
                            10500|Vatican City
                            10501|Venezuela
                            10024|Victoria (Australia)
                            10502|Vietnam
                            12023|Virgin Islands (British)
                            10492|Virgin Islands (US)
                            10151|Wales (Great Britain and Northern Ireland)
                            10504|Wallis and Futuna Islands
                            10277|Wellesley, Province (Malaysia)
                            10205|West New Guinea (Indonesia)
                            10025|Western Australia (Australia)
                            10512|Western Samoa
                            10494|Yap, Micronesia
                            10513|Yemen
                            12024|Yukon Territory (Canada)
                            10396|Zafarani Islands (Spain)
                            10514|Zambia
                            10422|Zanzibar (Tanzania)
                            10516|Zimbabwe";
            // The same literal text is returned on every call. Any edit to the table, such as
            // adding a row, changes the output of GetCountries and GetCountryByName without
            // further code changes, provided the new row keeps the "code|name" shape with exactly
            // one '|'.
            return s;
        }

    }

}
