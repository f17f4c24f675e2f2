/*
 * Holds level layouts as string constants in the Tests namespace, in a text format with one record
 * per line. Each record is a CRLF-terminated line of comma-separated fields: first a kind name,
 * then x and y coordinates, then fields that depend on the kind. SAVES_BY_INDEX maps the numbers 8
 * to 28 to the SAVE_ constants with the same suffix, so a caller can choose a layout by number.
 * The two constants at the top are not in that map and are only reachable by name. There is no
 * logic here; the exact text of each string is what callers depend on, so any edit changes what
 * they receive.
 */
using System.Collections.Generic;

namespace GameCore.Tests.Misc {
    /// <summary>
    /// Record layouts seen in these strings: Producer and Consumer lines carry an item name with no
    /// trailing comma. Station, ConveyorBelt and Table lines carry a facing word followed by an
    /// empty last field. Bot lines carry a facing word and a GUID, then either NotLinked, a number
    /// and a token sequence, or Linked followed by more fields that end in another bot's GUID.
    /// Readers must tolerate every one of these shapes, and the empty trailing fields too.
    /// </summary>
    internal static class TestsSaves {
        /// <summary>
        /// Quiche layout with three BotRegular records and two StationBake records. It has the same
        /// producer items as SAVE_08. Unlike most constants here it has no trailing CRLF, so its
        /// last record ends at the end of the string. A reader that splits on CRLF still gets every
        /// record, but one that expects a terminator on each line must handle this case.
        /// </summary>
        public const string BUG_JUSTIN_QUICHE = "Producer,0,0,Mushroom\r\nStationCut,0,-1,Up,\r\nProducer,0,-4,Egg\r\nProducer,1,-4,Milk\r\nProducer,-2,0,Flour\r\nProducer,-2,-1,Water\r\nStationRoll,-2,-2,Up,\r\nBotRegular,-1,0,Left,f3420b98-3e77-4baf-9f1a-c0185653da54,NotLinked,0, G L M M R G R M L G L M R G G G G R R GgLgMgMgL W W,\r\nStationBake,2,0,Up,\r\nStationBake,0,-2,Up,\r\nBotRegular,1,0,Up,82878591-ea47-4bb3-8bd5-01389a9de47b,NotLinked,0, L G L M R G G L M R W W W G W W W W W G R R GgLgMgM,\r\nBotRegular,0,-3,Down,28291fe7-3bd7-4b3e-a98c-af9bc8459255,NotLinked,0, G R R G R M R G R M R G W W W W W W W WgRgR W W W W,\r\nConsumer,2,-2,Quiche";
        /// <summary>
        /// Three records: a Dough producer, a StationDemake and one BotRegular. SAVE_15 opens with
        /// the same three positions and the same bot GUID but a longer token sequence. Editing
        /// either string's GUID therefore breaks that correspondence.
        /// </summary>
        public const string BUG_DEMAKE_REWIND = "Producer,-4,1,Dough\r\nStationDemake,-5,0,Up,\r\nBotRegular,-4,0,Up,6089d4bf-96b2-4a62-97bd-393a45a8805a,NotLinked,0, G L G G G G L W W W,\r\n";
        
        /// <summary>
        /// Single BotRegular in a straight row of five producers and three stations at y = 0. The
        /// Quiche consumer is placed off the row at (0,-2). The string ends with one CRLF, so
        /// splitting on CRLF yields one empty trailing entry.
        /// </summary>
        public const string SAVE_08 = "Producer,-3,0,Flour\r\nProducer,-2,0,Water\r\nStationRoll,-1,0,Up,\r\nStationBake,0,0,Up,\r\nProducer,1,0,Egg\r\nProducer,2,0,Mushroom\r\nStationCut,3,0,Up,\r\nProducer,4,0,Milk\r\nBotRegular,-3,-1,Up,f595dc56-c36f-4efa-8414-6e5a6256a791,NotLinked,0, G R M M L G L M R G R M L G G G G R M L G R M L G L M R G R M M L G R M L G G L M M M R G R M M M M L G L M M M M R G W W G R R GgRgMgMgMgR,\r\nConsumer,0,-2,Quiche\r\n";
        
        /// <summary>
        /// One BotRegular serves four producers, a consumer and four stations, including Bowl,
        /// Juice and Grill. The bot record comes last, after the stations and producers it works
        /// with. Any reader that resolves bots only against records already read would have no
        /// cells built yet at that point.
        /// </summary>
        public const string SAVE_09 = "Producer,-4,-1,Chicken\r\nStationCut,-3,-1,Up,\r\nStationBowl,-2,-1,Up,\r\nStationJuice,-1,-1,Up,\r\nProducer,0,-1,Lemon\r\nProducer,1,-1,Oil\r\nProducer,2,-1,Paprika_periperi\r\nStationGrill,-1,-3,Up,\r\nConsumer,0,-3,PeriPeriChicken\r\nBotRegular,-4,-2,Up,a89a3398-62e8-41b3-8e7f-dbf293b9ba7c,NotLinked,0, G R M L G G R M L G R M M L G L M R G G G L M R G R M M M M L G L M M M M R G R M M M L G L M M M R G W W G R M R G G L M R GgRgMgMgMgMgR,\r\n";
        
        /// <summary>
        /// First layout with a BotRail, whose token sequence uses digits where BotRegular sequences
        /// use letters. StationFry appears three times and StationCut twice. Some of these stations
        /// sit away from the main row at y = -1, for example (-4,1).
        /// </summary>
        public const string SAVE_10 = "Producer,-5,-1,Rice\r\nStationBoil,-4,-1,Up,\r\nProducer,-3,-1,Chicken\r\nStationCut,-2,-1,Up,\r\nProducer,-1,-1,Vegetable\r\nProducer,0,-1,SoySauce\r\nStationFry,1,-1,Up,\r\nConsumer,2,-1,FriedRice\r\nBotRail,-5,-2,Up,a0ad6c26-3d72-4e07-bcc4-c4fffd4b6838,NotLinked,0, G 1 G W G 1 1 1 1 1 G 3 3 3 3 G 1 G G 1 1 1 G 3 3 G 3 G G G G 1 1 1 G 3 G 1 G W W G 1 Gg3g3g3g3g3g3g3,\r\nStationFry,0,-3,Up,\r\nStationCut,1,-3,Up,\r\nStationFry,-4,1,Up,\r\n";
        
        /// <summary>
        /// One BotRegular with an ending of two CRLF pairs. Splitting this string on CRLF yields
        /// two empty entries at the end, for example "...,\r\n\r\n" gives the last bot record, then
        /// "", then "". Readers must skip blank records rather than treat them as a kind.
        /// </summary>
        public const string SAVE_11 = "Producer,-5,0,Vegetable\r\nStationCut,-4,0,Up,\r\nProducer,-3,0,Tomato\r\nStationBlend,-2,0,Up,\r\nProducer,-1,0,Chocolate\r\nProducer,0,0,Broth\r\nStationBoil,1,0,Up,\r\nProducer,2,0,Chicken\r\nStationFry,3,0,Up,\r\nConsumer,4,0,MoleChicken\r\nBotRegular,-5,-1,Up,801587b7-1fd3-4368-8c24-2b352d95b6e7,NotLinked,0, G R M L G G G G R M M M M M L G L M M M M R G R M L G W G R M M M L G L M M R G R M M L G L M R G R M L G W W W G R M M L G L M R G R M L G W G R M L GgLgMgMgMgMgMgMgMgMgMgR,\r\n\r\n";
        
        /// <summary>
        /// StationCharge and BotDrone both sit at (-2,-1), so two records here share one cell. The
        /// charge station is listed first. The drone's token sequence is built from F, D and digits
        /// rather than the letters of BotRegular.
        /// </summary>
        public const string SAVE_12 = "StationCharge,-2,-1,Up,\r\nBotDrone,-2,-1,Up,75dcf5d5-957e-422f-993e-b5992f6b84a5,NotLinked,0, F 5 F D F 5 F D D D D F 6 F D D D F 7 F D F 7 F D F 6 F D D D D D F 5 4 F D F 6 F D F 4 F D D F 6 5 F DgFg4g4g7g7gF,\r\nProducer,-1,-1,Potato\r\nStationCut,0,-1,Up,\r\nStationFry,0,-2,Up,\r\nStationPlate,-1,-2,Up,\r\nProducer,-2,-2,Milk\r\nStationFerment,-2,-3,Up,\r\nProducer,-1,-3,Gravy\r\nConsumer,0,-3,Poutine\r\n";
        
        /// <summary>
        /// Two StationCharge cells, (-2,0) and (-2,-4), each share their cell with a BotDrone,
        /// alongside two BotRegular records. No Consumer record appears in this string. Code that
        /// reads it must not assume every layout has one.
        /// </summary>
        public const string SAVE_13 = "StationCharge,-2,0,Up,\r\nBotDrone,-2,0,Up,66f1f616-96db-472c-b949-9b94031b54b0,NotLinked,0, F 7 F D F 5 5 5 F DgFg7g7gF D D D D D D D D D D D D D D D D D D D D D D D D D D D D D D D D D D D D D D D D D D D D D D,\r\nStationGrill,-3,-2,Up,\r\nProducer,-5,-4,Cheese\r\nStationCut,-5,-3,Up,\r\nProducer,-5,-2,Vegetable\r\nBotRegular,-4,-3,Up,e1de37ce-b155-4ddd-8019-0d629030d64f,NotLinked,0, R G L M R G R M M R G R M L G G G G L M L G L M M L G L M R G G G G L M L G L M M G R R M M L G L M M R G R M M L GgLgM,\r\nProducer,-4,-1,Tortilla\r\nStationBake,-3,-4,Up,\r\nStationCharge,-2,-4,Up,\r\nBotDrone,-2,-4,Up,abbef103-3909-49a1-b4f5-7b6bb75706f3,NotLinked,0, F 7 F D F 5 5 5 5 5 4 F DgFg6g7g7g7g7gF D D D D D D D D D D D D D D D D D D D D D D D D D D D D D D D D D D D D D D D D,\r\nProducer,1,-2,Tomato\r\nStationCut,2,-2,Up,\r\nProducer,3,-2,Onion\r\nStationPlate,3,0,Up,\r\nBotRegular,3,-1,Down,670d312b-2407-452f-8153-1440ae007607,NotLinked,0, G R M L G G G G L M L G L M M L G L M R G G G G L M L G L M M R M L G L M L M R G G L M L G G G L M R GgRgMgR W W W W W,\r\n";
        
        /// <summary>
        /// Three BotRegular records; the last has a token sequence of only three tokens. There are
        /// two Consumer records, CabbageRolls and VineRolls, and two StationBoil records. So a
        /// layout can hold more than one consumer and repeated station kinds.
        /// </summary>
        public const string SAVE_14 = "Producer,-5,1,Cabbage\r\nStationFerment,-4,1,Up,\r\nProducer,-5,-1,Rice\r\nProducer,-4,-1,Pork\r\nStationGrind,-3,-1,Up,\r\nProducer,-5,-3,VineLeaves\r\nProducer,-2,-1,Onion\r\nStationCut,-1,-1,Up,\r\nBotRegular,-5,0,Up,90d16c52-c3bf-467e-a72c-21648a382022,NotLinked,0, G R M L G L M L G L M M M M M R G R M M M M L G L M R G G G G L M M M R G R M M L G L M R G G G G L M R G R M M M M R G R M M M R G G L M R G W W W W G L M M R GgRgMgMgMgMgMgMgMgR,\r\nStationBoil,0,-1,Up,\r\nStationBoil,1,-1,Up,\r\nConsumer,2,-1,CabbageRolls\r\nConsumer,3,-1,VineRolls\r\nBotRegular,-4,-2,Up,0ee749f9-6898-4a83-b774-670c28632019,NotLinked,0, G R M L G G G G R M M M M L G L M M M R G R M L G G G G R M M L G L M M M M M M R G R M M M M M M L G L M M M M M M L G L M M M M M M L G W W W G R M M L GgLgMgMgMgMgMgMgMgR W W W,\r\nBotRegular,-2,-3,Up,f5e188ec-8929-4135-89ad-78d2a6bc4130,NotLinked,0, W W W,\r\n";
        
        /// <summary>
        /// Six BotRegular records, each with its own GUID; three of them face Down. The first three
        /// records match the demake-rewind constant above, including the bot GUID 6089d4bf-...,
        /// with a longer token sequence. That constant is therefore a cut-down form of this layout.
        /// </summary>
        public const string SAVE_15 = "Producer,-4,1,Dough\r\nStationDemake,-5,0,Up,\r\nBotRegular,-4,0,Up,6089d4bf-96b2-4a62-97bd-393a45a8805a,NotLinked,0, G L G G G G L G R G L G W W W G L GgL W W W W W W W W W W W W,\r\nStationBake,-4,-1,Up,\r\nStationCut,-3,0,Up,\r\nStationFry,-3,-2,Up,\r\nProducer,-4,-3,Bacon\r\nBotRegular,-4,-2,Down,193c9f2b-ec3d-49b5-952c-0eb983134d6d,NotLinked,0, G L GgR W W W W W W W W W W W W W W W W W W W W W W W W W W W,\r\nBotRegular,-3,-1,Down,157c9f6f-e5a1-4240-8173-c931531c09f5,NotLinked,0, W W W W W G L GgR W W W W W W W W W W W W W W W W W W W W W W,\r\nStationPlate,-2,-1,Up,\r\nStationToast,-2,1,Up,\r\nBotRegular,-2,0,Up,4e72edbd-443d-4b35-8893-38adb42d7bca,NotLinked,0, L W W W W W W W W W W W W W W W W W G R G W G R R GgRgR W W W,\r\nProducer,-2,-3,Egg\r\nBotRegular,-2,-2,Up,7238f689-b8df-4d5d-a5c7-770d08480917,NotLinked,0, G R R G R W G W G R G W W W W W W W W W W W W W W W W W W W W,\r\nStationFry,-1,0,Up,\r\nProducer,0,-1,Sausage\r\nConsumer,-1,-2,EnglishBreakfast\r\nBotRegular,-1,-1,Up,e5b0781c-ba81-474c-8b42-fda913609aff,NotLinked,0, R G L G W G R R R G W W W W W W W W W W W W W W W W G L GgRgR,\r\n";
        
        /// <summary>
        /// First layout with ConveyorBelt records, two of them facing Right, plus StationGarbage
        /// and StationDemake. Poutine appears here as a producer item, while it is a consumer item
        /// in SAVE_12. The bots at (-4,-2) and (-2,-2) carry identical token sequences. The string
        /// ends with two CRLF pairs.
        /// </summary>
        public const string SAVE_16 = "Producer,-5,0,Poutine\r\nStationDemake,-4,1,Up,\r\nBotRegular,-4,0,Left,76fdc66e-070a-4375-a0db-3b2321e52361,NotLinked,0, G R G W G R G L G R G L G G G G G G R R GgR,\r\nStationGarbage,-3,0,Up,\r\nStationBoil,-2,-1,Up,\r\nProducer,-5,-2,Paprika\r\nBotRegular,-5,-1,Down,5fa6b4bc-a32b-4279-b4f0-99f190ffa431,NotLinked,0, W G L GgR W W W W W W W W W W W W W W W W W,\r\nProducer,-4,-3,Vegetable\r\nStationCut,-3,-2,Up,\r\nConveyorBelt,-4,-1,Right,\r\nConveyorBelt,-3,-1,Right,\r\nProducer,-2,-3,Beef\r\nStationCut,-1,-2,Up,\r\nBotRegular,-4,-2,Down,1c4fb9e2-d862-444e-8d00-34fbcc1b5506,NotLinked,0, G L G G G G L GgRgR W W W W W W W W W W W W,\r\nBotRegular,-2,-2,Down,7fd12f4d-da13-4e3c-971e-0e4bf0e450e2,NotLinked,0, G L G G G G L GgRgR W W W W W W W W W W W W,\r\nBotRegular,-1,-1,Left,10738fe6-d7af-429e-b897-bfe3f54e787d,NotLinked,0, W W W W G R GgL W W W W W W W W W W W W W W,\r\nConsumer,-1,0,Goulash\r\n\r\n";
        
        /// <summary>
        /// Largest bot count among the map entries: eight BotRegular records, among many
        /// ConveyorBelt records. There are two consumers at (1,-2) and (4,-1). RedSpice is produced
        /// at three cells, (-2,1), (1,0) and (4,-4). Cream and HeavyCream are distinct producer
        /// items.
        /// </summary>
        public const string SAVE_17 = "Producer,-4,1,Chicken\r\nBotRegular,-4,0,Up,3c261996-b1a3-41ba-bbb1-1eb86b5f6255,NotLinked,0, G L G G R R G L G L G G L GgRgR W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W,\r\nStationCut,-5,0,Up,\r\nStationGrill,-1,-3,Up,\r\nConveyorBelt,-4,-1,Down,\r\nConveyorBelt,-4,-2,Down,\r\nStationBake,-3,0,Up,\r\nProducer,-2,1,RedSpice\r\nProducer,-1,0,Oil\r\nBotRegular,-2,0,Up,efa5436e-c474-4efb-8ad6-028e377e5386,NotLinked,0, G L G R R G R R G W W G L GgRgR W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W,\r\nConveyorBelt,-2,-1,Right,\r\nConveyorBelt,-1,-1,Right,\r\nConveyorBelt,-4,-3,Down,\r\nProducer,-3,-1,Tomato\r\nStationBlend,-3,-3,Up,\r\nConveyorBelt,-2,-2,Up,\r\nBotRegular,-3,-2,Up,38a93ef4-8c3e-491e-a26f-931e920f24db,NotLinked,0, G R R G W G L GgL W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W,\r\nConveyorBelt,-4,-4,Right,\r\nConveyorBelt,-3,-4,Right,\r\nConveyorBelt,-2,-4,Right,\r\nConveyorBelt,-1,-4,Right,\r\nConveyorBelt,0,-1,Down,\r\nConveyorBelt,0,-2,Down,\r\nConveyorBelt,0,-4,Up,\r\nBotRegular,0,-3,Up,e7364b99-5cdf-45f6-8c71-29538e4c6606,NotLinked,0, W W W W W G L G R G L G R G L G R G L G W W G R R M L G L L G R M G L G R G L G R G L G R G W W G R R M M L GgLgMgMgR,\r\nBotRegular,0,0,Up,7092f4e3-a34c-4151-843e-11436677d433,NotLinked,0, G R R G L G R GgRgR W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W,\r\nProducer,1,0,RedSpice\r\nProducer,0,1,HeavyCream\r\nConsumer,1,-2,ButterChicken\r\nConsumer,4,-1,ChickenTM\r\nProducer,-5,-1,Milk\r\nStationFerment,-5,-3,Up,\r\nBotRegular,-5,-2,Up,98f12ee8-88a0-46bd-a6c7-f12857812ee6,NotLinked,0, G R R G W W G L GgL W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W,\r\nConveyorBelt,1,-4,Left,\r\nConveyorBelt,2,-4,Left,\r\nConveyorBelt,3,-4,Left,\r\nBotRegular,3,-3,Up,6320faaa-1525-4914-b0cb-dc446c40be84,NotLinked,0, G R M L G G G L M L G L M R G R M L GgRgR W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W,\r\nProducer,3,-2,Lemon\r\nProducer,4,-4,RedSpice\r\nStationJuice,4,-2,Up,\r\nStationFry,2,-2,Up,\r\nProducer,1,-1,Tomato\r\nStationBlend,2,0,Up,\r\nProducer,3,1,Garlic\r\nBotRegular,2,-1,Left,45866c2f-234b-4afc-88e3-f3b445360916,NotLinked,0, L W G L M G R R M G R G W G R R G L M L M G R R M R M L G L M L M R G R M R M L GgR W W W W W W W W W W W W W W W W W,\r\nProducer,4,0,Cream\r\n";
        
        /// <summary>
        /// Four BotRegular records around a Moussaka consumer. The bot at (1,-1) has a token
        /// sequence with no g-joined run at its end. The other three each end in such a run, so
        /// readers cannot rely on that run being present.
        /// </summary>
        public const string SAVE_18 = "StationBake,1,-2,Up,\r\nProducer,1,-4,Eggplant\r\nStationCut,2,-3,Up,\r\nProducer,0,-3,Garlic\r\nBotRegular,1,-3,Down,6f3401d1-5a2c-4357-8d47-bc99ed3dd6d3,NotLinked,0, G L G G L G L G R R G G L GgRgR W W W,\r\nProducer,3,-2,Cheese\r\nBotRegular,2,-2,Right,0942cb42-dd7b-488e-84c5-97aac8d802e0,NotLinked,0, W W G R G G G G R GgRgR W W W W W W W,\r\nConsumer,2,-1,Moussaka\r\nStationFry,0,-1,Up,\r\nBotRegular,1,-1,Right,9e48f91c-8fa6-473f-a09b-52f7e5882e07,NotLinked,0, R R W W W W W W W G L G W W W W G L G,\r\nProducer,-2,-1,Beef\r\nStationGrind,-1,-2,Up,\r\nBotRegular,-1,-1,Left,911911e6-a770-4550-b876-e9b4e2276b92,NotLinked,0, G L G G G G L GgRgR W W W W W W W W W,\r\n";
        
        /// <summary>
        /// Mixes one BotRail and one BotRegular. The Consumer x coordinate is -0.9999998 rather
        /// than a whole number. Coordinates must therefore be read as decimals: an integer parse of
        /// that field fails, and rounding gives -1.
        /// </summary>
        public const string SAVE_19 = "Producer,-5,1,Garlic\r\nStationCut,-4,1,Up,\r\nStationFry,-3,1,Up,\r\nStationBlend,-2,1,Up,\r\nProducer,-1,1,Tomato\r\nProducer,1,1,Beef\r\nStationGrind,0,1,Up,\r\nBotRail,1,0,Up,326f6b9d-9614-4b83-930e-41169d13e1df,NotLinked,0, G 3 G G G G 3 3 3 G 1 1 G 3 G 3 3 3 G 1 G G 1 G 1 G 3 Gg1g1g1g1 W W W W W W W W W W W,\r\nStationPlate,-4,-1,Up,\r\nProducer,-4,-2,Basil\r\nProducer,-2,-3,Spaghetti\r\nStationBoil,-3,-3,Up,\r\nBotRegular,-2,-2,Down,6278ff6a-04aa-40bc-9994-e6bff779e581,NotLinked,0, G R M L G R G R M L G L M G R R M L G R W W W W W W W W W M G R R M R G G L M L M GgR,\r\nConsumer,-0.9999998,-2,SpaghettiBolognese\r\n";
        
        /// <summary>
        /// One BotRail works a single row at y = 1 of producers and stations. The FishAndChips
        /// consumer sits in the middle of that row at (-1,1), not at its end. StationFry and
        /// StationCut each appear twice.
        /// </summary>
        public const string SAVE_20 = "Producer,-5,1,Potato\r\nStationCut,-4,1,Up,\r\nStationFry,-3,1,Up,\r\nStationPlate,-2,1,Up,\r\nConsumer,-1,1,FishAndChips\r\nStationFry,0,1,Up,\r\nProducer,1,1,Flour\r\nProducer,2,1,Beer\r\nStationCut,3,1,Up,\r\nProducer,4,1,Fish\r\nBotRail,-5,0,Up,acd2a60f-a7b6-4bd3-a007-e2fa305d8956,NotLinked,0, G 1 G G G G 1 G W G 1 G 1 1 1 1 1 1 G 3 G G 3 3 3 G 1 1 G 3 3 G 1 G 3 G W W G 3 3 G G 1 Gg3g3g3g3,\r\n";
        
        /// <summary>
        /// Has a StationCharge at (-3,1) while the BotDrone starts at (-3,-2). So unlike SAVE_12
        /// and SAVE_13 the drone does not begin on its charge station's cell. Two consumers, Pho
        /// and Ramen, share the layout.
        /// </summary>
        public const string SAVE_21 = "Producer,-5,1,Beef\r\nStationCut,-4,1,Up,\r\nProducer,-5,0,Noodles\r\nStationBoil,-4,0,Up,\r\nProducer,-5,-1,Onion\r\nStationCut,-4,-1,Up,\r\nStationPlate,-5,-2,Up,\r\nProducer,-4,-2,Pork\r\nStationBoil,-5,-3,Up,\r\nStationCut,-4,-3,Up,\r\nProducer,-5,-4,Egg\r\nStationBoil,-4,-4,Up,\r\nStationPlate,-3,-4,Up,\r\nConsumer,-3,-3,Pho\r\nStationCharge,-3,1,Up,\r\nBotDrone,-3,-2,Up,bdd1c0df-7d5d-4f19-8298-ef55d5b3f56e,NotLinked,0, F 7 7 F D F 5 F D D D D F 6 6 6 7 F D F 4 4 F D F 5 F D D D D F 7 6 6 F D F 4 F D F 5 F D D F 7 6 F D F 5 5 6 6 5 F D F 7 7 7 4 4 F D D D F 5 5 6 F D F 7 4 F D F 6 7 F D D D D D F 5 F D D F 6 5 F D F 5 F D F 7 F D F 7 7 F D F 5 F D D D F 5 5 4 F D D F 7 6 F D F 4 4 4 4 7 7 F D F 5 F D D D D F 6 6 6 6 5 F D D F 4 4 F D F 4 4 4 F,\r\nProducer,-2,-4,Stock\r\nConsumer,-3,-2,Ramen\r\nStationCut,-2,-3,Up,\r\n";
        
        /// <summary>
        /// Combines all three bot kinds, BotDrone, BotRail and BotRegular, with StationHammer and
        /// many ConveyorBelt records. The drone again shares its cell, (-4,1), with a
        /// StationCharge. One consumer, GermanPlate, sits at (1,-4).
        /// </summary>
        public const string SAVE_22 = "Producer,-5,1,Pork\r\nStationCut,-5,0,Up,\r\nStationHammer,-5,-1,Up,\r\nStationFry,-5,-2,Up,\r\nStationCharge,-4,1,Up,\r\nBotDrone,-4,1,Up,388be219-f192-48b6-b9ce-8c578de4469e,NotLinked,0, F 7 F D F 6 F D D F 6 F D D D F 6 F D D D F 6 F DgFg4g4g4g4g5gFgWgWgWgWgWgWgWgWgWgWgWgWgWgWgWgWgWgWgWgWgW,\r\nProducer,-2,1,Flour\r\nProducer,-3,0,Egg\r\nConveyorBelt,-1,-2,Down,\r\nConveyorBelt,-3,-1,Down,\r\nConveyorBelt,-3,-2,Left,\r\nConveyorBelt,-4,-2,Left,\r\nConveyorBelt,-1,-3,Down,\r\nConveyorBelt,-5,-3,Down,\r\nBotRail,-2,0,Up,7e4e4968-bfee-47ea-acfd-dbf64724cfa4,NotLinked,0, G 2 L G 0 G 2 G 0 R G 2 R G 0 L 1 G R R G R R 1 G 3 R R G W G 1 2 Gg0gRgRg3g3gWgWgWgWgWgWgWgWgWgWgWgWgWgW,\r\nStationBoil,-1,-1,Up,\r\nProducer,-1,1,Milk\r\nProducer,0,1,Water\r\nConveyorBelt,-5,-4,Right,\r\nConveyorBelt,-4,-4,Right,\r\nConveyorBelt,-3,-4,Right,\r\nConveyorBelt,-2,-4,Right,\r\nStationPlate,-1,-4,Up,\r\nProducer,2,1,Cabbage\r\nStationFerment,2,0,Up,\r\nStationCut,2,-1,Up,\r\nConveyorBelt,4,-3,Left,\r\nConveyorBelt,2,-2,Left,\r\nConveyorBelt,1,-2,Left,\r\nConveyorBelt,0,-2,Left,\r\nBotRegular,0,-4,Right,4b87697b-3225-403c-9f6b-e09ec15ca634,NotLinked,0, G L M R G W W G L M R G G G G L M R G L M R M M M L M R W W W W W W W W W G R R GgLgMgRgMgMgMgLgMgMgMgMgL,\r\nConsumer,1,-4,GermanPlate\r\n";
        
        /// <summary>
        /// Four BotRegular records with no conveyors; every token sequence has the same count of
        /// tokens. The single consumer is SushiBentoBox at (-2,-1).
        /// </summary>
        public const string SAVE_23 = "StationCut,1,-2,Up,\r\nProducer,0,-3,Fish\r\nProducer,-1,-2,Cucumber\r\nProducer,0,1,Nori\r\nStationRoll,0,-1,Up,\r\nStationPlate,-1,0,Up,\r\nConsumer,-2,-1,SushiBentoBox\r\nProducer,2,-1,Rice\r\nStationBoil,1,0,Up,\r\nBotRegular,1,-1,Up,ac5473c6-1261-44a0-891b-f1f119ad48e0,NotLinked,0, G L G R G L G W G L G R R G L G W G L G L L W W W W W,\r\nBotRegular,0,-2,Right,af218558-8c99-4980-b196-b67d24510224,NotLinked,0, G L L G G L G L L G L G G L G R R G L G G L G L W W W,\r\nBotRegular,0,0,Left,fdd941c2-7290-41ca-90db-31f5272e3607,NotLinked,0, G L G L L G R R G R G R R G L L W W W W W W W W W W W,\r\nBotRegular,-1,-1,Left,ccc4621e-5a54-46a6-8fd5-556598f2400f,NotLinked,0, G L G W W W W W W W W L L W W W G G L G W W R G G L G,\r\n";
        
        /// <summary>
        /// Three BotRegular records at (1,-4), (2,-4) and (2,-3) end right after their GUID with
        /// two empty fields. They have no link state, number or token sequence. Readers must accept
        /// a bot record with those fields missing. The other three bots, two regular and one rail,
        /// have full records.
        /// </summary>
        public const string SAVE_24 = "Producer,-5,1,Potato\r\nStationCut,-4,1,Up,\r\nStationFry,-3,1,Up,\r\nStationPlate,-1,0,Up,\r\nStationGrill,0,1,Up,\r\nStationGrind,1,1,Up,\r\nProducer,2,1,Beef\r\nStationCut,0,-1,Up,\r\nProducer,0,-2,Tomato\r\nProducer,0,-3,Lettuce\r\nBotRegular,-5,0,Up,18344ee1-c3f2-4ee4-ada7-4622a0e2730a,NotLinked,0, G R M L G G G G R M L G W G R GgRgRgMgMgR W W W W W W W W W W W W W W W W W W W W W W W W W,\r\nBotRegular,1,0,Right,5b3caaa6-b7e1-431a-914c-55e9791a2877,NotLinked,0, M L G L M R G G G G L M R G W G L GgRgRgM W W W W W W W W W W W W W W W W W W W W W W W W W,\r\nProducer,0,-4,Bun_cut\r\nStationPlate,-2,0,Up,\r\nBotRail,-1,-3,Right,54b0d47e-fdf7-4529-9646-6ab0afa32c5e,NotLinked,0, G 0 0 G G L G R 2 G 0 G G L G R 2 2 2 G 0 0 0 L G G 3 G L G R G 2 L G 0 R G G 2 2 L Gg1gRgR,\r\nProducer,-3,-1,Ketchup\r\nProducer,-3,-2,Mustard\r\nConsumer,-3,-3,BurgerAndFries\r\nBotRegular,1,-4,Up,5ed01ed7-5aeb-4236-b1e4-1c7819cd6e00,,\r\nBotRegular,2,-4,Up,703e5d8c-f50e-433f-aa44-59578c581c70,,\r\nBotRegular,2,-3,Up,f486caf5-2277-4c1c-bac2-481db3980f0d,,\r\n";
        
        /// <summary>
        /// The bots at (-5,-2) and (-5,-4) are Linked, and their last field is another bot's GUID.
        /// The first links to the bot at (-5,0), and the second links to the first, forming a chain
        /// of three. Reordering records places a link before the bot it names. Consumer y values
        /// such as 0.999997 and -1.000003 are not whole numbers.
        /// </summary>
        public const string SAVE_25 = "Producer,-5,1,Flour\r\nProducer,-4,1,Water\r\nStationRoll,-3,1,Up,\r\nProducer,-2,1,Tomato\r\nStationBlend,-1,1,Up,\r\nStationBake,0,1,Up,\r\nProducer,-5,-1,Flour\r\nProducer,-5,-3,Flour\r\nProducer,-4,-1,Water\r\nProducer,-4,-3,Water\r\nStationRoll,-3,-1,Up,\r\nStationRoll,-3,-3,Up,\r\nProducer,-2,-1,Tomato\r\nStationBlend,-1,-3,Up,\r\nStationBlend,-1,-1,Up,\r\nProducer,-2,-3,Tomato\r\nStationBake,0,-1,Up,\r\nStationBake,0,-3,Up,\r\nStationCut,1,1,Up,\r\nProducer,2,1,Ham\r\nProducer,3,1,Pineapple\r\nStationCut,1,-1,Up,\r\nProducer,2,-1,Basil\r\nProducer,3,-1,Mozzarella\r\nProducer,2,-3,Pepperoni\r\nProducer,3,-3,Mushroom\r\nStationCut,1,-3,Up,\r\nBotRegular,-5,0,Up,2f33d909-1a3c-41d3-8e4b-59e47dc55141,NotLinked,0, G R M M L G L M R G R M L G G G G R M M M L G L M M R G R M L G W G R M L G R M M L G L M R G G G G L M R G R M M M L G L M M R G G G G L M R G W W W G R M M M M L GgLgMgMgMgMgMgMgMgMgMgR,\r\nBotRegular,-5,-2,Up,1ba87a84-e28b-4f4e-85ac-1c663ad85f41,Linked,N,N,Up,2f33d909-1a3c-41d3-8e4b-59e47dc55141,\r\nBotRegular,-5,-4,Up,962fedd8-ad0d-477f-980f-23bfff055bf4,Linked,N,N,Up,1ba87a84-e28b-4f4e-85ac-1c663ad85f41,\r\nConsumer,4,0.999997,PizzaHawaiian\r\nConsumer,4,-1.000003,PizzaMargherita\r\nConsumer,4,-3.000003,PizzaPepperoniMushroom\r\n";
        
        /// <summary>
        /// Three BotRail records serve three separate rows, each ending in its own consumer:
        /// Falafel, Hummus and ShawarmaDonair. Garlic is produced at three cells. The Pitabread
        /// producer at (3,-2) is the last record, after the bot that works that row.
        /// </summary>
        public const string SAVE_26 = "BotRail,-5,0,Up,e56a6947-eb32-420d-9beb-3ea33dba0baf,NotLinked,0, G 1 G G 1 1 1 1 G 3 3 G 1 1 G 3 3 3 G 3 G G 1 1 1 1 G 3 G 3 3 3 G G 1 1 1 1 G G G 1 G W G 1 Gg3g3g3g3g3g3g3,\r\nProducer,-5,1,Parsley\r\nStationCut,-4,1,Up,\r\nProducer,-3,1,Garlic\r\nProducer,-2,1,Chickpeas\r\nProducer,-1,1,Onion\r\nStationBlend,0,1,Up,\r\nStationFry,1,1,Up,\r\nConsumer,2,1,Falafel\r\nProducer,-5,-1,Lemon\r\nStationJuice,-4,-1,Up,\r\nProducer,-3,-1,Garlic\r\nStationCut,-2,-1,Up,\r\nProducer,-1,-1,Chickpeas\r\nProducer,0,-1,Oil\r\nStationBlend,1,-1,Up,\r\nConsumer,2,-1,Hummus\r\nBotRail,-5,-2,Up,d4e04769-e1cd-44c4-996c-483ed8f60f70,NotLinked,0, G 1 G G G 1 1 1 1 1 G 3 3 3 3 G 1 G G 1 1 1 G 3 3 G 1 1 G 3 G 1 G G G 1 Gg3g3g3g3g3g3g3,\r\nProducer,-5,-3,Chicken\r\nStationCut,-4,-3,Up,\r\nProducer,-3,-3,Garlic\r\nProducer,-2,-3,Paprika_periperi\r\nProducer,-1,-3,Oil\r\nStationGrill,0,-3,Up,\r\nProducer,1,-3,Vegetable\r\nProducer,2,-3,Garlic_sauce\r\nStationRoll,3,-3,Up,\r\nConsumer,3,-1,ShawarmaDonair\r\nBotRail,-5,-4,Up,4ce4441b-6aa5-4cb3-b3fe-72540fd5445c,NotLinked,0, G 1 G G 1 1 1 1 G 3 3 3 G 3 G G 1 1 1 1 G 3 3 G 1 1 G 3 G 1 G W W W W G 3 3 3 3 G G 1 1 1 1 1 1 1 G 3 G 1 G 3 3 G 3 3 3 3 3 G G G G 1 1 1 1 1 1 1 G 1 0 0 L G 2 G G 0 0 Gg2g2g2g3gRg3g3g3g3g3g3g3g3,\r\nProducer,3,-2,Pitabread\r\n";
        
        /// <summary>
        /// Several y coordinates are not whole numbers, for example 0.9999983 and -1.000002. One is
        /// in exponent form, -1.66893E-06, which is close to zero. Parsing must accept '.' decimals
        /// and exponent notation for these to read as about 1, -1 and 0. There are two StationBowl
        /// records.
        /// </summary>
        public const string SAVE_27 = "Producer,-5,1,Carrot\r\nProducer,-4,1,Cucumber\r\nStationCut,-3,1,Up,\r\nProducer,-2,1,Spinach\r\nProducer,-1,1,Beansprouts\r\nStationBowl,1,0.9999983,Up,\r\nBotRail,-5,0,Up,4fd606e9-6e22-4692-85a7-541fe811ee1c,NotLinked,0, G 1 1 G G 1 1 1 G 3 3 3 3 G 1 G G 1 1 1 G 3 3 G 3 G G 1 1 1 G 3 G 1 G G 1 Gg3g3g3g3g3g3 W W W W W W W W W W W W W W,\r\nStationFry,2,0.9999983,Up,\r\nStationCut,3,0.9999983,Up,\r\nProducer,4,0.9999983,Beef\r\nBotRegular,4,-1.66893E-06,Up,34d50539-f456-4def-a5a9-4e8a08c31669,NotLinked,0, G L M R G G G G L M R G W G L M R G R M R G R R G R M M R G R M L G W G R M M R G R M L G L M R G G R R GgLgMgMgMgL,\r\nProducer,2,-1.000002,Egg\r\nStationBoil,3,-1.000002,Up,\r\nProducer,4,-1.000002,Rice\r\nConsumer,1,-1,Bibimbap\r\nStationBowl,0,0.9999983,Up,\r\n";
        
        /// <summary>
        /// Introduces Table records and has five BotRail records plus one BotRegular. The rails at
        /// (3,1) facing Left and (0,1) facing Right have sequences that differ only where one has L
        /// tokens and the other R. The BotRegular's sequence is almost all W tokens.
        /// </summary>
        public const string SAVE_28 = "Producer,-5,1,Cheese\r\nProducer,-3,1,Beef\r\nProducer,1,1,Onion\r\nProducer,2,1,Tomato\r\nProducer,-1,1,GreenHotPepper\r\nProducer,4,1,Avocado\r\nStationCut,1,0,Up,\r\nStationCut,2,0,Up,\r\nTable,1,-1,Up,\r\nTable,2,-1,Up,\r\nStationCut,4,0,Up,\r\nConveyorBelt,4,-1,Down,\r\nStationCut,-1,0,Up,\r\nConveyorBelt,-1,-1,Down,\r\nConveyorBelt,-1,-3,Right,\r\nConveyorBelt,-5,-2,Right,\r\nStationPlate,1,-3,Up,\r\nConveyorBelt,-5,-1,Down,\r\nConveyorBelt,0,-3,Right,\r\nConveyorBelt,4,-3,Left,\r\nConveyorBelt,3,-3,Left,\r\nConveyorBelt,2,-3,Left,\r\nConsumer,2,-4,NachosPlate\r\nProducer,-4,-4,Milk\r\nStationFerment,-3,-4,Up,\r\nStationPlate,-1,-2,Up,\r\nProducer,-2,-4,Cilantro\r\nStationPlate,4,-2,Up,\r\nStationCut,-5,0,Up,\r\nStationGrind,-3,0,Up,\r\nStationFry,-3,-1,Up,\r\nStationBake,-3,-2,Up,\r\nConveyorBelt,-4,-2,Right,\r\nBotRail,3,1,Left,7e92c9b3-6587-4786-94b6-335d52e2def0,NotLinked,0, G 2 G G G G 2 G 0 0 G 2 G G G G 2 G 0 0 R R G 2 G G 2 Gg0g0gLgLgWgWgWgWgWgWgWgWgWgWgWgWgWgWgW,\r\nBotRail,0,1,Right,7d9df134-be05-47c8-84d7-871a52aa8def,NotLinked,0, G 2 G G G G 2 G 0 0 G 2 G G G G 2 G 0 0 L L G 2 G G 2 Gg0g0gRgRgWgWgWgWgWgWgWgWgWgWgWgWgWgWgW,\r\nBotRail,-4,1,Left,4f5d4a3e-338c-4837-a959-d32014d4979f,NotLinked,0, G 2 G G G G 2 G 0 0 R R G 2 G G G G 2 G W G R Gg0g0gR W W W W W W W W W W W W W W W W W W W W,\r\nProducer,-5,-4,TortillaChips\r\nBotRail,-4,-3,Down,70529018-388c-490f-ac99-308ca9902340,NotLinked,0, G 1 G 1 G 0 L G 2 R 3 3 3 G R R 1 1 G R R G 1 L G 0 W W W G 2 G 3 L G 1 R GgRg3g3gWgWgWgWgWgW,\r\nBotRail,1,-2,Up,fa912114-93ae-46e2-8c6a-376b1d0d2e83,NotLinked,0, W W W W W W W W G 3 L G 1 R 1 G 3 3 L G 1 R G 1 1 R G 3 L G 1 R G G G R 3 GgRgRg3gWgWgWgWgWgW,\r\nBotRegular,1,-4,Right,c4d1557f-5ac9-41fe-9cc9-f551ca406965,NotLinked,0, W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W W G R GgL,\r\n";

        /// <summary>
        /// Keys 08 and 09 are ordinary decimal int literals, since C# has no octal literals, so
        /// they are the keys 8 and 9. The map holds 21 entries, keys 8 through 28 with no gaps. The
        /// indexer throws KeyNotFoundException for any other key; TryGetValue returns false
        /// instead.
        /// </summary>
        public static Dictionary<int, string> SAVES_BY_INDEX = new Dictionary<int, string>() {
            {08, SAVE_08 },
            {09, SAVE_09 },
            {10, SAVE_10 },
            {11, SAVE_11 },
            {12, SAVE_12 },
            {13, SAVE_13 },
            {14, SAVE_14 },
            {15, SAVE_15 },
            {16, SAVE_16 },
            {17, SAVE_17 },
            {18, SAVE_18 },
            {19, SAVE_19 },
            {20, SAVE_20 },
            {21, SAVE_21 },
            {22, SAVE_22 },
            {23, SAVE_23 },
            {24, SAVE_24 },
            {25, SAVE_25 },
            {26, SAVE_26 },
            {27, SAVE_27 },
            {28, SAVE_28 }
        };
    }
}
