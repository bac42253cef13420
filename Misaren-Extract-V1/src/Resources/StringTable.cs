namespace Resources
{
    internal partial class StringTable
    {
        /// <summary>
        /// Every accessor in this file follows one pattern. It reads its own slot of CachedStrings
        /// first and calls DecodeString only when that slot holds null. Slots run without a gap
        /// from 375 to 748, which is 374 accessors. The second argument of each call equals the
        /// previous call's second argument plus its third. The whole run therefore covers 6693 up
        /// to 16543, which is 9850 characters.
        /// </summary>
        public static string CachedString375()
        {
            // The first DecodeString argument always equals the CachedStrings index read on the
            // same line, and the two must stay paired when a slot is copied or renumbered. This
            // slot covers 6693 through 6701 (9 characters), so slot 376 starts at 6693 + 9 = 6702.
            // Changing any length here shifts the start of every later slot in the run.
            return CachedStrings[375] ?? DecodeString(375, 6693, 9);
        }

        public static string CachedString376()
        {
            return CachedStrings[376] ?? DecodeString(376, 6702, 8);
        }

        public static string CachedString377()
        {
            return CachedStrings[377] ?? DecodeString(377, 6710, 6);
        }

        public static string CachedString378()
        {
            return CachedStrings[378] ?? DecodeString(378, 6716, 9);
        }

        public static string CachedString379()
        {
            return CachedStrings[379] ?? DecodeString(379, 6725, 6);
        }

        public static string CachedString380()
        {
            return CachedStrings[380] ?? DecodeString(380, 6731, 10);
        }

        public static string CachedString381()
        {
            return CachedStrings[381] ?? DecodeString(381, 6741, 7);
        }

        public static string CachedString382()
        {
            return CachedStrings[382] ?? DecodeString(382, 6748, 4);
        }

        public static string CachedString383()
        {
            return CachedStrings[383] ?? DecodeString(383, 6752, 11);
        }

        public static string CachedString384()
        {
            return CachedStrings[384] ?? DecodeString(384, 6763, 11);
        }

        public static string CachedString385()
        {
            // This entry is 82 characters, and slot 386 begins at 6774 + 82 = 6856.
            return CachedStrings[385] ?? DecodeString(385, 6774, 82);
        }

        public static string CachedString386()
        {
            return CachedStrings[386] ?? DecodeString(386, 6856, 25);
        }

        public static string CachedString387()
        {
            return CachedStrings[387] ?? DecodeString(387, 6881, 27);
        }

        public static string CachedString388()
        {
            return CachedStrings[388] ?? DecodeString(388, 6908, 31);
        }

        public static string CachedString389()
        {
            return CachedStrings[389] ?? DecodeString(389, 6939, 21);
        }

        public static string CachedString390()
        {
            return CachedStrings[390] ?? DecodeString(390, 6960, 5);
        }

        public static string CachedString391()
        {
            return CachedStrings[391] ?? DecodeString(391, 6965, 6);
        }

        public static string CachedString392()
        {
            // This is a three-character entry, and slot 393 starts at 6971 + 3 = 6974.
            return CachedStrings[392] ?? DecodeString(392, 6971, 3);
        }

        public static string CachedString393()
        {
            return CachedStrings[393] ?? DecodeString(393, 6974, 9);
        }

        public static string CachedString394()
        {
            return CachedStrings[394] ?? DecodeString(394, 6983, 13);
        }

        public static string CachedString395()
        {
            return CachedStrings[395] ?? DecodeString(395, 6996, 7);
        }

        public static string CachedString396()
        {
            return CachedStrings[396] ?? DecodeString(396, 7003, 7);
        }

        public static string CachedString397()
        {
            return CachedStrings[397] ?? DecodeString(397, 7010, 9);
        }

        public static string CachedString398()
        {
            return CachedStrings[398] ?? DecodeString(398, 7019, 5);
        }

        public static string CachedString399()
        {
            return CachedStrings[399] ?? DecodeString(399, 7024, 9);
        }

        public static string CachedString400()
        {
            return CachedStrings[400] ?? DecodeString(400, 7033, 6);
        }

        public static string CachedString401()
        {
            return CachedStrings[401] ?? DecodeString(401, 7039, 6);
        }

        public static string CachedString402()
        {
            return CachedStrings[402] ?? DecodeString(402, 7045, 7);
        }

        public static string CachedString403()
        {
            return CachedStrings[403] ?? DecodeString(403, 7052, 5);
        }

        public static string CachedString404()
        {
            return CachedStrings[404] ?? DecodeString(404, 7057, 9);
        }

        public static string CachedString405()
        {
            return CachedStrings[405] ?? DecodeString(405, 7066, 10);
        }

        public static string CachedString406()
        {
            return CachedStrings[406] ?? DecodeString(406, 7076, 12);
        }

        public static string CachedString407()
        {
            return CachedStrings[407] ?? DecodeString(407, 7088, 8);
        }

        public static string CachedString408()
        {
            return CachedStrings[408] ?? DecodeString(408, 7096, 4);
        }

        public static string CachedString409()
        {
            return CachedStrings[409] ?? DecodeString(409, 7100, 8);
        }

        public static string CachedString410()
        {
            return CachedStrings[410] ?? DecodeString(410, 7108, 6);
        }

        public static string CachedString411()
        {
            return CachedStrings[411] ?? DecodeString(411, 7114, 7);
        }

        public static string CachedString412()
        {
            return CachedStrings[412] ?? DecodeString(412, 7121, 22);
        }

        public static string CachedString413()
        {
            return CachedStrings[413] ?? DecodeString(413, 7143, 15);
        }

        public static string CachedString414()
        {
            return CachedStrings[414] ?? DecodeString(414, 7158, 5);
        }

        public static string CachedString415()
        {
            return CachedStrings[415] ?? DecodeString(415, 7163, 10);
        }

        public static string CachedString416()
        {
            // This entry is 98 characters, and slot 417 begins at 7173 + 98 = 7271.
            return CachedStrings[416] ?? DecodeString(416, 7173, 98);
        }

        public static string CachedString417()
        {
            return CachedStrings[417] ?? DecodeString(417, 7271, 10);
        }

        public static string CachedString418()
        {
            return CachedStrings[418] ?? DecodeString(418, 7281, 8);
        }

        public static string CachedString419()
        {
            return CachedStrings[419] ?? DecodeString(419, 7289, 27);
        }

        public static string CachedString420()
        {
            return CachedStrings[420] ?? DecodeString(420, 7316, 40);
        }

        public static string CachedString421()
        {
            return CachedStrings[421] ?? DecodeString(421, 7356, 23);
        }

        public static string CachedString422()
        {
            // This is a two-character entry at 7379, so slot 423 starts at 7381.
            return CachedStrings[422] ?? DecodeString(422, 7379, 2);
        }

        public static string CachedString423()
        {
            return CachedStrings[423] ?? DecodeString(423, 7381, 19);
        }

        public static string CachedString424()
        {
            // This is a two-character entry at 7400, so slot 425 starts at 7402.
            return CachedStrings[424] ?? DecodeString(424, 7400, 2);
        }

        public static string CachedString425()
        {
            return CachedStrings[425] ?? DecodeString(425, 7402, 21);
        }

        public static string CachedString426()
        {
            return CachedStrings[426] ?? DecodeString(426, 7423, 43);
        }

        public static string CachedString427()
        {
            return CachedStrings[427] ?? DecodeString(427, 7466, 6);
        }

        public static string CachedString428()
        {
            return CachedStrings[428] ?? DecodeString(428, 7472, 15);
        }

        public static string CachedString429()
        {
            return CachedStrings[429] ?? DecodeString(429, 7487, 16);
        }

        public static string CachedString430()
        {
            return CachedStrings[430] ?? DecodeString(430, 7503, 17);
        }

        public static string CachedString431()
        {
            return CachedStrings[431] ?? DecodeString(431, 7520, 27);
        }

        public static string CachedString432()
        {
            return CachedStrings[432] ?? DecodeString(432, 7547, 13);
        }

        public static string CachedString433()
        {
            return CachedStrings[433] ?? DecodeString(433, 7560, 17);
        }

        public static string CachedString434()
        {
            return CachedStrings[434] ?? DecodeString(434, 7577, 18);
        }

        public static string CachedString435()
        {
            return CachedStrings[435] ?? DecodeString(435, 7595, 21);
        }

        public static string CachedString436()
        {
            return CachedStrings[436] ?? DecodeString(436, 7616, 24);
        }

        public static string CachedString437()
        {
            return CachedStrings[437] ?? DecodeString(437, 7640, 23);
        }

        public static string CachedString438()
        {
            return CachedStrings[438] ?? DecodeString(438, 7663, 23);
        }

        public static string CachedString439()
        {
            // This is a single-character entry at 7686, so slot 440 starts at 7687. No slot in
            // this file has length zero; the shortest length used is 1.
            return CachedStrings[439] ?? DecodeString(439, 7686, 1);
        }

        public static string CachedString440()
        {
            return CachedStrings[440] ?? DecodeString(440, 7687, 22);
        }

        public static string CachedString441()
        {
            return CachedStrings[441] ?? DecodeString(441, 7709, 21);
        }

        public static string CachedString442()
        {
            return CachedStrings[442] ?? DecodeString(442, 7730, 15);
        }

        public static string CachedString443()
        {
            // This is a three-character entry, and slot 444 starts at 7745 + 3 = 7748.
            return CachedStrings[443] ?? DecodeString(443, 7745, 3);
        }

        public static string CachedString444()
        {
            return CachedStrings[444] ?? DecodeString(444, 7748, 39);
        }

        public static string CachedString445()
        {
            return CachedStrings[445] ?? DecodeString(445, 7787, 37);
        }

        public static string CachedString446()
        {
            return CachedStrings[446] ?? DecodeString(446, 7824, 40);
        }

        public static string CachedString447()
        {
            return CachedStrings[447] ?? DecodeString(447, 7864, 8);
        }

        public static string CachedString448()
        {
            return CachedStrings[448] ?? DecodeString(448, 7872, 8);
        }

        public static string CachedString449()
        {
            return CachedStrings[449] ?? DecodeString(449, 7880, 11);
        }

        public static string CachedString450()
        {
            return CachedStrings[450] ?? DecodeString(450, 7891, 4);
        }

        public static string CachedString451()
        {
            return CachedStrings[451] ?? DecodeString(451, 7895, 7);
        }

        public static string CachedString452()
        {
            return CachedStrings[452] ?? DecodeString(452, 7902, 12);
        }

        public static string CachedString453()
        {
            // This is 73 characters from 7914, so slot 454 starts at 7987.
            return CachedStrings[453] ?? DecodeString(453, 7914, 73);
        }

        public static string CachedString454()
        {
            return CachedStrings[454] ?? DecodeString(454, 7987, 22);
        }

        public static string CachedString455()
        {
            return CachedStrings[455] ?? DecodeString(455, 8009, 5);
        }

        public static string CachedString456()
        {
            return CachedStrings[456] ?? DecodeString(456, 8014, 13);
        }

        public static string CachedString457()
        {
            return CachedStrings[457] ?? DecodeString(457, 8027, 65);
        }

        public static string CachedString458()
        {
            return CachedStrings[458] ?? DecodeString(458, 8092, 48);
        }

        public static string CachedString459()
        {
            return CachedStrings[459] ?? DecodeString(459, 8140, 40);
        }

        public static string CachedString460()
        {
            // This is 71 characters from 8180, so slot 461 starts at 8251.
            return CachedStrings[460] ?? DecodeString(460, 8180, 71);
        }

        public static string CachedString461()
        {
            return CachedStrings[461] ?? DecodeString(461, 8251, 13);
        }

        public static string CachedString462()
        {
            return CachedStrings[462] ?? DecodeString(462, 8264, 37);
        }

        public static string CachedString463()
        {
            return CachedStrings[463] ?? DecodeString(463, 8301, 68);
        }

        public static string CachedString464()
        {
            return CachedStrings[464] ?? DecodeString(464, 8369, 6);
        }

        public static string CachedString465()
        {
            return CachedStrings[465] ?? DecodeString(465, 8375, 20);
        }

        public static string CachedString466()
        {
            return CachedStrings[466] ?? DecodeString(466, 8395, 57);
        }

        public static string CachedString467()
        {
            return CachedStrings[467] ?? DecodeString(467, 8452, 21);
        }

        public static string CachedString468()
        {
            return CachedStrings[468] ?? DecodeString(468, 8473, 30);
        }

        public static string CachedString469()
        {
            return CachedStrings[469] ?? DecodeString(469, 8503, 66);
        }

        public static string CachedString470()
        {
            // This is 91 characters from 8569, so slot 471 starts at 8660.
            return CachedStrings[470] ?? DecodeString(470, 8569, 91);
        }

        public static string CachedString471()
        {
            return CachedStrings[471] ?? DecodeString(471, 8660, 21);
        }

        public static string CachedString472()
        {
            return CachedStrings[472] ?? DecodeString(472, 8681, 14);
        }

        public static string CachedString473()
        {
            return CachedStrings[473] ?? DecodeString(473, 8695, 46);
        }

        public static string CachedString474()
        {
            return CachedStrings[474] ?? DecodeString(474, 8741, 96);
        }

        public static string CachedString475()
        {
            // This entry is 140 characters, and the next slot begins at 8837 + 140 = 8977.
            return CachedStrings[475] ?? DecodeString(475, 8837, 140);
        }

        public static string CachedString476()
        {
            // This entry is 184 characters long, starting where slot 475 ended: 8837 + 140 = 8977.
            // Slot 477 then starts at 8977 + 184 = 9161.
            return CachedStrings[476] ?? DecodeString(476, 8977, 184);
        }

        public static string CachedString477()
        {
            return CachedStrings[477] ?? DecodeString(477, 9161, 19);
        }

        public static string CachedString478()
        {
            return CachedStrings[478] ?? DecodeString(478, 9180, 23);
        }

        public static string CachedString479()
        {
            return CachedStrings[479] ?? DecodeString(479, 9203, 18);
        }

        public static string CachedString480()
        {
            return CachedStrings[480] ?? DecodeString(480, 9221, 17);
        }

        public static string CachedString481()
        {
            return CachedStrings[481] ?? DecodeString(481, 9238, 31);
        }

        public static string CachedString482()
        {
            return CachedStrings[482] ?? DecodeString(482, 9269, 7);
        }

        public static string CachedString483()
        {
            return CachedStrings[483] ?? DecodeString(483, 9276, 7);
        }

        public static string CachedString484()
        {
            return CachedStrings[484] ?? DecodeString(484, 9283, 15);
        }

        public static string CachedString485()
        {
            return CachedStrings[485] ?? DecodeString(485, 9298, 14);
        }

        public static string CachedString486()
        {
            return CachedStrings[486] ?? DecodeString(486, 9312, 25);
        }

        public static string CachedString487()
        {
            return CachedStrings[487] ?? DecodeString(487, 9337, 22);
        }

        public static string CachedString488()
        {
            return CachedStrings[488] ?? DecodeString(488, 9359, 64);
        }

        public static string CachedString489()
        {
            return CachedStrings[489] ?? DecodeString(489, 9423, 39);
        }

        public static string CachedString490()
        {
            return CachedStrings[490] ?? DecodeString(490, 9462, 3);
        }

        public static string CachedString491()
        {
            return CachedStrings[491] ?? DecodeString(491, 9465, 5);
        }

        public static string CachedString492()
        {
            return CachedStrings[492] ?? DecodeString(492, 9470, 12);
        }

        public static string CachedString493()
        {
            return CachedStrings[493] ?? DecodeString(493, 9482, 14);
        }

        public static string CachedString494()
        {
            return CachedStrings[494] ?? DecodeString(494, 9496, 16);
        }

        public static string CachedString495()
        {
            return CachedStrings[495] ?? DecodeString(495, 9512, 12);
        }

        public static string CachedString496()
        {
            return CachedStrings[496] ?? DecodeString(496, 9524, 21);
        }

        public static string CachedString497()
        {
            return CachedStrings[497] ?? DecodeString(497, 9545, 31);
        }

        public static string CachedString498()
        {
            return CachedStrings[498] ?? DecodeString(498, 9576, 39);
        }

        public static string CachedString499()
        {
            return CachedStrings[499] ?? DecodeString(499, 9615, 32);
        }

        public static string CachedString500()
        {
            return CachedStrings[500] ?? DecodeString(500, 9647, 21);
        }

        public static string CachedString501()
        {
            return CachedStrings[501] ?? DecodeString(501, 9668, 30);
        }

        public static string CachedString502()
        {
            return CachedStrings[502] ?? DecodeString(502, 9698, 30);
        }

        public static string CachedString503()
        {
            return CachedStrings[503] ?? DecodeString(503, 9728, 15);
        }

        public static string CachedString504()
        {
            return CachedStrings[504] ?? DecodeString(504, 9743, 29);
        }

        public static string CachedString505()
        {
            return CachedStrings[505] ?? DecodeString(505, 9772, 54);
        }

        public static string CachedString506()
        {
            return CachedStrings[506] ?? DecodeString(506, 9826, 22);
        }

        public static string CachedString507()
        {
            return CachedStrings[507] ?? DecodeString(507, 9848, 39);
        }

        public static string CachedString508()
        {
            // This is a three-character entry, and slot 509 starts at 9887 + 3 = 9890.
            return CachedStrings[508] ?? DecodeString(508, 9887, 3);
        }

        public static string CachedString509()
        {
            return CachedStrings[509] ?? DecodeString(509, 9890, 47);
        }

        public static string CachedString510()
        {
            // This entry is 112 characters, and slot 511 begins at 9937 + 112 = 10049.
            return CachedStrings[510] ?? DecodeString(510, 9937, 112);
        }

        public static string CachedString511()
        {
            return CachedStrings[511] ?? DecodeString(511, 10049, 58);
        }

        public static string CachedString512()
        {
            return CachedStrings[512] ?? DecodeString(512, 10107, 63);
        }

        public static string CachedString513()
        {
            return CachedStrings[513] ?? DecodeString(513, 10170, 58);
        }

        public static string CachedString514()
        {
            // This entry is 96 characters, and slot 515 begins at 10228 + 96 = 10324.
            return CachedStrings[514] ?? DecodeString(514, 10228, 96);
        }

        public static string CachedString515()
        {
            return CachedStrings[515] ?? DecodeString(515, 10324, 91);
        }

        public static string CachedString516()
        {
            return CachedStrings[516] ?? DecodeString(516, 10415, 87);
        }

        public static string CachedString517()
        {
            return CachedStrings[517] ?? DecodeString(517, 10502, 20);
        }

        public static string CachedString518()
        {
            return CachedStrings[518] ?? DecodeString(518, 10522, 62);
        }

        public static string CachedString519()
        {
            return CachedStrings[519] ?? DecodeString(519, 10584, 23);
        }

        public static string CachedString520()
        {
            return CachedStrings[520] ?? DecodeString(520, 10607, 15);
        }

        public static string CachedString521()
        {
            return CachedStrings[521] ?? DecodeString(521, 10622, 27);
        }

        public static string CachedString522()
        {
            return CachedStrings[522] ?? DecodeString(522, 10649, 5);
        }

        public static string CachedString523()
        {
            return CachedStrings[523] ?? DecodeString(523, 10654, 20);
        }

        public static string CachedString524()
        {
            return CachedStrings[524] ?? DecodeString(524, 10674, 9);
        }

        public static string CachedString525()
        {
            return CachedStrings[525] ?? DecodeString(525, 10683, 57);
        }

        public static string CachedString526()
        {
            // This entry is 150 characters, and slot 527 begins at 10740 + 150 = 10890.
            return CachedStrings[526] ?? DecodeString(526, 10740, 150);
        }

        public static string CachedString527()
        {
            return CachedStrings[527] ?? DecodeString(527, 10890, 19);
        }

        public static string CachedString528()
        {
            return CachedStrings[528] ?? DecodeString(528, 10909, 9);
        }

        public static string CachedString529()
        {
            return CachedStrings[529] ?? DecodeString(529, 10918, 10);
        }

        public static string CachedString530()
        {
            return CachedStrings[530] ?? DecodeString(530, 10928, 13);
        }

        public static string CachedString531()
        {
            return CachedStrings[531] ?? DecodeString(531, 10941, 15);
        }

        public static string CachedString532()
        {
            return CachedStrings[532] ?? DecodeString(532, 10956, 9);
        }

        public static string CachedString533()
        {
            return CachedStrings[533] ?? DecodeString(533, 10965, 11);
        }

        public static string CachedString534()
        {
            return CachedStrings[534] ?? DecodeString(534, 10976, 17);
        }

        public static string CachedString535()
        {
            // Slots 535, 536 and 537 are consecutive two-character entries at 10993, 10995 and
            // 10997. Slot 538 picks up at 10999.
            return CachedStrings[535] ?? DecodeString(535, 10993, 2);
        }

        public static string CachedString536()
        {
            return CachedStrings[536] ?? DecodeString(536, 10995, 2);
        }

        public static string CachedString537()
        {
            return CachedStrings[537] ?? DecodeString(537, 10997, 2);
        }

        public static string CachedString538()
        {
            return CachedStrings[538] ?? DecodeString(538, 10999, 57);
        }

        public static string CachedString539()
        {
            return CachedStrings[539] ?? DecodeString(539, 11056, 9);
        }

        public static string CachedString540()
        {
            return CachedStrings[540] ?? DecodeString(540, 11065, 13);
        }

        public static string CachedString541()
        {
            return CachedStrings[541] ?? DecodeString(541, 11078, 29);
        }

        public static string CachedString542()
        {
            // This is 86 characters from 11107, so slot 543 starts at 11193.
            return CachedStrings[542] ?? DecodeString(542, 11107, 86);
        }

        public static string CachedString543()
        {
            return CachedStrings[543] ?? DecodeString(543, 11193, 4);
        }

        public static string CachedString544()
        {
            return CachedStrings[544] ?? DecodeString(544, 11197, 3);
        }

        public static string CachedString545()
        {
            // Slots 545 and 546 are adjacent one-character entries at 11200 and 11201. Slot 547
            // therefore starts at 11202.
            return CachedStrings[545] ?? DecodeString(545, 11200, 1);
        }

        public static string CachedString546()
        {
            return CachedStrings[546] ?? DecodeString(546, 11201, 1);
        }

        public static string CachedString547()
        {
            return CachedStrings[547] ?? DecodeString(547, 11202, 29);
        }

        public static string CachedString548()
        {
            return CachedStrings[548] ?? DecodeString(548, 11231, 67);
        }

        public static string CachedString549()
        {
            // This is 77 characters from 11298, so slot 550 starts at 11375.
            return CachedStrings[549] ?? DecodeString(549, 11298, 77);
        }

        public static string CachedString550()
        {
            return CachedStrings[550] ?? DecodeString(550, 11375, 8);
        }

        public static string CachedString551()
        {
            return CachedStrings[551] ?? DecodeString(551, 11383, 7);
        }

        public static string CachedString552()
        {
            return CachedStrings[552] ?? DecodeString(552, 11390, 45);
        }

        public static string CachedString553()
        {
            return CachedStrings[553] ?? DecodeString(553, 11435, 66);
        }

        public static string CachedString554()
        {
            return CachedStrings[554] ?? DecodeString(554, 11501, 22);
        }

        public static string CachedString555()
        {
            return CachedStrings[555] ?? DecodeString(555, 11523, 17);
        }

        public static string CachedString556()
        {
            return CachedStrings[556] ?? DecodeString(556, 11540, 18);
        }

        public static string CachedString557()
        {
            return CachedStrings[557] ?? DecodeString(557, 11558, 12);
        }

        public static string CachedString558()
        {
            return CachedStrings[558] ?? DecodeString(558, 11570, 14);
        }

        public static string CachedString559()
        {
            return CachedStrings[559] ?? DecodeString(559, 11584, 12);
        }

        public static string CachedString560()
        {
            return CachedStrings[560] ?? DecodeString(560, 11596, 12);
        }

        public static string CachedString561()
        {
            return CachedStrings[561] ?? DecodeString(561, 11608, 11);
        }

        public static string CachedString562()
        {
            return CachedStrings[562] ?? DecodeString(562, 11619, 11);
        }

        public static string CachedString563()
        {
            return CachedStrings[563] ?? DecodeString(563, 11630, 9);
        }

        public static string CachedString564()
        {
            return CachedStrings[564] ?? DecodeString(564, 11639, 7);
        }

        public static string CachedString565()
        {
            return CachedStrings[565] ?? DecodeString(565, 11646, 29);
        }

        public static string CachedString566()
        {
            return CachedStrings[566] ?? DecodeString(566, 11675, 54);
        }

        public static string CachedString567()
        {
            return CachedStrings[567] ?? DecodeString(567, 11729, 59);
        }

        public static string CachedString568()
        {
            return CachedStrings[568] ?? DecodeString(568, 11788, 5);
        }

        public static string CachedString569()
        {
            return CachedStrings[569] ?? DecodeString(569, 11793, 4);
        }

        public static string CachedString570()
        {
            return CachedStrings[570] ?? DecodeString(570, 11797, 49);
        }

        public static string CachedString571()
        {
            return CachedStrings[571] ?? DecodeString(571, 11846, 14);
        }

        public static string CachedString572()
        {
            return CachedStrings[572] ?? DecodeString(572, 11860, 10);
        }

        public static string CachedString573()
        {
            return CachedStrings[573] ?? DecodeString(573, 11870, 11);
        }

        public static string CachedString574()
        {
            return CachedStrings[574] ?? DecodeString(574, 11881, 14);
        }

        public static string CachedString575()
        {
            return CachedStrings[575] ?? DecodeString(575, 11895, 9);
        }

        public static string CachedString576()
        {
            return CachedStrings[576] ?? DecodeString(576, 11904, 14);
        }

        public static string CachedString577()
        {
            return CachedStrings[577] ?? DecodeString(577, 11918, 5);
        }

        public static string CachedString578()
        {
            return CachedStrings[578] ?? DecodeString(578, 11923, 15);
        }

        public static string CachedString579()
        {
            return CachedStrings[579] ?? DecodeString(579, 11938, 11);
        }

        public static string CachedString580()
        {
            // This is a two-character entry at 11949, so slot 581 starts at 11951.
            return CachedStrings[580] ?? DecodeString(580, 11949, 2);
        }

        public static string CachedString581()
        {
            return CachedStrings[581] ?? DecodeString(581, 11951, 15);
        }

        public static string CachedString582()
        {
            return CachedStrings[582] ?? DecodeString(582, 11966, 12);
        }

        public static string CachedString583()
        {
            return CachedStrings[583] ?? DecodeString(583, 11978, 10);
        }

        public static string CachedString584()
        {
            return CachedStrings[584] ?? DecodeString(584, 11988, 8);
        }

        public static string CachedString585()
        {
            return CachedStrings[585] ?? DecodeString(585, 11996, 12);
        }

        public static string CachedString586()
        {
            return CachedStrings[586] ?? DecodeString(586, 12008, 26);
        }

        public static string CachedString587()
        {
            return CachedStrings[587] ?? DecodeString(587, 12034, 8);
        }

        public static string CachedString588()
        {
            return CachedStrings[588] ?? DecodeString(588, 12042, 8);
        }

        public static string CachedString589()
        {
            return CachedStrings[589] ?? DecodeString(589, 12050, 7);
        }

        public static string CachedString590()
        {
            return CachedStrings[590] ?? DecodeString(590, 12057, 4);
        }

        public static string CachedString591()
        {
            return CachedStrings[591] ?? DecodeString(591, 12061, 7);
        }

        public static string CachedString592()
        {
            // This is a one-character entry at 12068, and slot 593 follows at 12069.
            return CachedStrings[592] ?? DecodeString(592, 12068, 1);
        }

        public static string CachedString593()
        {
            // This is 71 characters from 12069, so slot 594 starts at 12140.
            return CachedStrings[593] ?? DecodeString(593, 12069, 71);
        }

        public static string CachedString594()
        {
            return CachedStrings[594] ?? DecodeString(594, 12140, 66);
        }

        public static string CachedString595()
        {
            // This entry is 131 characters, and slot 596 begins at 12206 + 131 = 12337.
            return CachedStrings[595] ?? DecodeString(595, 12206, 131);
        }

        public static string CachedString596()
        {
            return CachedStrings[596] ?? DecodeString(596, 12337, 18);
        }

        public static string CachedString597()
        {
            return CachedStrings[597] ?? DecodeString(597, 12355, 4);
        }

        public static string CachedString598()
        {
            return CachedStrings[598] ?? DecodeString(598, 12359, 22);
        }

        public static string CachedString599()
        {
            return CachedStrings[599] ?? DecodeString(599, 12381, 5);
        }

        public static string CachedString600()
        {
            return CachedStrings[600] ?? DecodeString(600, 12386, 14);
        }

        public static string CachedString601()
        {
            return CachedStrings[601] ?? DecodeString(601, 12400, 11);
        }

        public static string CachedString602()
        {
            return CachedStrings[602] ?? DecodeString(602, 12411, 9);
        }

        public static string CachedString603()
        {
            return CachedStrings[603] ?? DecodeString(603, 12420, 5);
        }

        public static string CachedString604()
        {
            return CachedStrings[604] ?? DecodeString(604, 12425, 20);
        }

        public static string CachedString605()
        {
            return CachedStrings[605] ?? DecodeString(605, 12445, 7);
        }

        public static string CachedString606()
        {
            return CachedStrings[606] ?? DecodeString(606, 12452, 10);
        }

        public static string CachedString607()
        {
            return CachedStrings[607] ?? DecodeString(607, 12462, 8);
        }

        public static string CachedString608()
        {
            return CachedStrings[608] ?? DecodeString(608, 12470, 18);
        }

        public static string CachedString609()
        {
            return CachedStrings[609] ?? DecodeString(609, 12488, 33);
        }

        public static string CachedString610()
        {
            return CachedStrings[610] ?? DecodeString(610, 12521, 37);
        }

        public static string CachedString611()
        {
            return CachedStrings[611] ?? DecodeString(611, 12558, 12);
        }

        public static string CachedString612()
        {
            return CachedStrings[612] ?? DecodeString(612, 12570, 23);
        }

        public static string CachedString613()
        {
            return CachedStrings[613] ?? DecodeString(613, 12593, 56);
        }

        public static string CachedString614()
        {
            return CachedStrings[614] ?? DecodeString(614, 12649, 11);
        }

        public static string CachedString615()
        {
            return CachedStrings[615] ?? DecodeString(615, 12660, 33);
        }

        public static string CachedString616()
        {
            return CachedStrings[616] ?? DecodeString(616, 12693, 15);
        }

        public static string CachedString617()
        {
            return CachedStrings[617] ?? DecodeString(617, 12708, 25);
        }

        public static string CachedString618()
        {
            return CachedStrings[618] ?? DecodeString(618, 12733, 45);
        }

        public static string CachedString619()
        {
            return CachedStrings[619] ?? DecodeString(619, 12778, 13);
        }

        public static string CachedString620()
        {
            return CachedStrings[620] ?? DecodeString(620, 12791, 42);
        }

        public static string CachedString621()
        {
            return CachedStrings[621] ?? DecodeString(621, 12833, 9);
        }

        public static string CachedString622()
        {
            return CachedStrings[622] ?? DecodeString(622, 12842, 26);
        }

        public static string CachedString623()
        {
            // This entry is 209 characters long, so slot 624 starts at 12868 + 209 = 13077.
            return CachedStrings[623] ?? DecodeString(623, 12868, 209);
        }

        public static string CachedString624()
        {
            return CachedStrings[624] ?? DecodeString(624, 13077, 27);
        }

        public static string CachedString625()
        {
            return CachedStrings[625] ?? DecodeString(625, 13104, 24);
        }

        public static string CachedString626()
        {
            return CachedStrings[626] ?? DecodeString(626, 13128, 53);
        }

        public static string CachedString627()
        {
            return CachedStrings[627] ?? DecodeString(627, 13181, 62);
        }

        public static string CachedString628()
        {
            return CachedStrings[628] ?? DecodeString(628, 13243, 47);
        }

        public static string CachedString629()
        {
            return CachedStrings[629] ?? DecodeString(629, 13290, 27);
        }

        public static string CachedString630()
        {
            return CachedStrings[630] ?? DecodeString(630, 13317, 25);
        }

        public static string CachedString631()
        {
            return CachedStrings[631] ?? DecodeString(631, 13342, 30);
        }

        public static string CachedString632()
        {
            return CachedStrings[632] ?? DecodeString(632, 13372, 26);
        }

        public static string CachedString633()
        {
            return CachedStrings[633] ?? DecodeString(633, 13398, 26);
        }

        public static string CachedString634()
        {
            return CachedStrings[634] ?? DecodeString(634, 13424, 27);
        }

        public static string CachedString635()
        {
            return CachedStrings[635] ?? DecodeString(635, 13451, 26);
        }

        public static string CachedString636()
        {
            return CachedStrings[636] ?? DecodeString(636, 13477, 22);
        }

        public static string CachedString637()
        {
            return CachedStrings[637] ?? DecodeString(637, 13499, 51);
        }

        public static string CachedString638()
        {
            return CachedStrings[638] ?? DecodeString(638, 13550, 16);
        }

        public static string CachedString639()
        {
            return CachedStrings[639] ?? DecodeString(639, 13566, 6);
        }

        public static string CachedString640()
        {
            return CachedStrings[640] ?? DecodeString(640, 13572, 12);
        }

        public static string CachedString641()
        {
            return CachedStrings[641] ?? DecodeString(641, 13584, 26);
        }

        public static string CachedString642()
        {
            return CachedStrings[642] ?? DecodeString(642, 13610, 16);
        }

        public static string CachedString643()
        {
            return CachedStrings[643] ?? DecodeString(643, 13626, 6);
        }

        public static string CachedString644()
        {
            return CachedStrings[644] ?? DecodeString(644, 13632, 13);
        }

        public static string CachedString645()
        {
            return CachedStrings[645] ?? DecodeString(645, 13645, 24);
        }

        public static string CachedString646()
        {
            return CachedStrings[646] ?? DecodeString(646, 13669, 16);
        }

        public static string CachedString647()
        {
            return CachedStrings[647] ?? DecodeString(647, 13685, 20);
        }

        public static string CachedString648()
        {
            return CachedStrings[648] ?? DecodeString(648, 13705, 9);
        }

        public static string CachedString649()
        {
            return CachedStrings[649] ?? DecodeString(649, 13714, 11);
        }

        public static string CachedString650()
        {
            return CachedStrings[650] ?? DecodeString(650, 13725, 12);
        }

        public static string CachedString651()
        {
            // This is a three-character entry, and slot 652 starts at 13737 + 3 = 13740.
            return CachedStrings[651] ?? DecodeString(651, 13737, 3);
        }

        public static string CachedString652()
        {
            return CachedStrings[652] ?? DecodeString(652, 13740, 7);
        }

        public static string CachedString653()
        {
            return CachedStrings[653] ?? DecodeString(653, 13747, 38);
        }

        public static string CachedString654()
        {
            return CachedStrings[654] ?? DecodeString(654, 13785, 26);
        }

        public static string CachedString655()
        {
            return CachedStrings[655] ?? DecodeString(655, 13811, 42);
        }

        public static string CachedString656()
        {
            return CachedStrings[656] ?? DecodeString(656, 13853, 63);
        }

        public static string CachedString657()
        {
            return CachedStrings[657] ?? DecodeString(657, 13916, 8);
        }

        public static string CachedString658()
        {
            return CachedStrings[658] ?? DecodeString(658, 13924, 32);
        }

        public static string CachedString659()
        {
            return CachedStrings[659] ?? DecodeString(659, 13956, 5);
        }

        public static string CachedString660()
        {
            return CachedStrings[660] ?? DecodeString(660, 13961, 5);
        }

        public static string CachedString661()
        {
            return CachedStrings[661] ?? DecodeString(661, 13966, 26);
        }

        public static string CachedString662()
        {
            return CachedStrings[662] ?? DecodeString(662, 13992, 35);
        }

        public static string CachedString663()
        {
            return CachedStrings[663] ?? DecodeString(663, 14027, 34);
        }

        public static string CachedString664()
        {
            return CachedStrings[664] ?? DecodeString(664, 14061, 28);
        }

        public static string CachedString665()
        {
            return CachedStrings[665] ?? DecodeString(665, 14089, 24);
        }

        public static string CachedString666()
        {
            return CachedStrings[666] ?? DecodeString(666, 14113, 23);
        }

        public static string CachedString667()
        {
            return CachedStrings[667] ?? DecodeString(667, 14136, 25);
        }

        public static string CachedString668()
        {
            return CachedStrings[668] ?? DecodeString(668, 14161, 22);
        }

        public static string CachedString669()
        {
            return CachedStrings[669] ?? DecodeString(669, 14183, 22);
        }

        public static string CachedString670()
        {
            return CachedStrings[670] ?? DecodeString(670, 14205, 25);
        }

        public static string CachedString671()
        {
            // Slots 671 through 677 are all between 67 and 77 characters long. Their starts must
            // still chain exactly: 14230 + 76 = 14306, and so on up to 14670 + 71 = 14741.
            return CachedStrings[671] ?? DecodeString(671, 14230, 76);
        }

        public static string CachedString672()
        {
            return CachedStrings[672] ?? DecodeString(672, 14306, 73);
        }

        public static string CachedString673()
        {
            return CachedStrings[673] ?? DecodeString(673, 14379, 67);
        }

        public static string CachedString674()
        {
            return CachedStrings[674] ?? DecodeString(674, 14446, 75);
        }

        public static string CachedString675()
        {
            return CachedStrings[675] ?? DecodeString(675, 14521, 72);
        }

        public static string CachedString676()
        {
            return CachedStrings[676] ?? DecodeString(676, 14593, 77);
        }

        public static string CachedString677()
        {
            return CachedStrings[677] ?? DecodeString(677, 14670, 71);
        }

        public static string CachedString678()
        {
            return CachedStrings[678] ?? DecodeString(678, 14741, 11);
        }

        public static string CachedString679()
        {
            return CachedStrings[679] ?? DecodeString(679, 14752, 11);
        }

        public static string CachedString680()
        {
            return CachedStrings[680] ?? DecodeString(680, 14763, 37);
        }

        public static string CachedString681()
        {
            return CachedStrings[681] ?? DecodeString(681, 14800, 15);
        }

        public static string CachedString682()
        {
            // Slots 682 and 683 are two characters each, at 14815 and 14817. Slot 684 follows at
            // 14819.
            return CachedStrings[682] ?? DecodeString(682, 14815, 2);
        }

        public static string CachedString683()
        {
            return CachedStrings[683] ?? DecodeString(683, 14817, 2);
        }

        public static string CachedString684()
        {
            return CachedStrings[684] ?? DecodeString(684, 14819, 7);
        }

        public static string CachedString685()
        {
            return CachedStrings[685] ?? DecodeString(685, 14826, 4);
        }

        public static string CachedString686()
        {
            return CachedStrings[686] ?? DecodeString(686, 14830, 7);
        }

        public static string CachedString687()
        {
            return CachedStrings[687] ?? DecodeString(687, 14837, 9);
        }

        public static string CachedString688()
        {
            return CachedStrings[688] ?? DecodeString(688, 14846, 26);
        }

        public static string CachedString689()
        {
            // This is the longest entry in the file, at 583 characters. Slot 690 starts at 14872 +
            // 583 = 15455, so an error in this length would misplace every later slot by the same
            // amount.
            return CachedStrings[689] ?? DecodeString(689, 14872, 583);
        }

        public static string CachedString690()
        {
            return CachedStrings[690] ?? DecodeString(690, 15455, 34);
        }

        public static string CachedString691()
        {
            return CachedStrings[691] ?? DecodeString(691, 15489, 29);
        }

        public static string CachedString692()
        {
            return CachedStrings[692] ?? DecodeString(692, 15518, 7);
        }

        public static string CachedString693()
        {
            return CachedStrings[693] ?? DecodeString(693, 15525, 32);
        }

        public static string CachedString694()
        {
            return CachedStrings[694] ?? DecodeString(694, 15557, 20);
        }

        public static string CachedString695()
        {
            return CachedStrings[695] ?? DecodeString(695, 15577, 23);
        }

        public static string CachedString696()
        {
            // This is a three-character entry, and slot 697 starts at 15600 + 3 = 15603.
            return CachedStrings[696] ?? DecodeString(696, 15600, 3);
        }

        public static string CachedString697()
        {
            return CachedStrings[697] ?? DecodeString(697, 15603, 41);
        }

        public static string CachedString698()
        {
            return CachedStrings[698] ?? DecodeString(698, 15644, 6);
        }

        public static string CachedString699()
        {
            return CachedStrings[699] ?? DecodeString(699, 15650, 14);
        }

        public static string CachedString700()
        {
            return CachedStrings[700] ?? DecodeString(700, 15664, 5);
        }

        public static string CachedString701()
        {
            return CachedStrings[701] ?? DecodeString(701, 15669, 27);
        }

        public static string CachedString702()
        {
            // This is 89 characters from 15696, so slot 703 starts at 15785.
            return CachedStrings[702] ?? DecodeString(702, 15696, 89);
        }

        public static string CachedString703()
        {
            // Slots 703 and 704 have the same length, 64, but start at different points: 15785 and
            // 15785 + 64 = 15849. Slot 705 starts at 15849 + 64 = 15913.
            return CachedStrings[703] ?? DecodeString(703, 15785, 64);
        }

        public static string CachedString704()
        {
            return CachedStrings[704] ?? DecodeString(704, 15849, 64);
        }

        public static string CachedString705()
        {
            return CachedStrings[705] ?? DecodeString(705, 15913, 5);
        }

        public static string CachedString706()
        {
            return CachedStrings[706] ?? DecodeString(706, 15918, 12);
        }

        public static string CachedString707()
        {
            return CachedStrings[707] ?? DecodeString(707, 15930, 12);
        }

        public static string CachedString708()
        {
            return CachedStrings[708] ?? DecodeString(708, 15942, 6);
        }

        public static string CachedString709()
        {
            return CachedStrings[709] ?? DecodeString(709, 15948, 6);
        }

        public static string CachedString710()
        {
            return CachedStrings[710] ?? DecodeString(710, 15954, 31);
        }

        public static string CachedString711()
        {
            // This is 75 characters from 15985, so slot 712 starts at 16060.
            return CachedStrings[711] ?? DecodeString(711, 15985, 75);
        }

        public static string CachedString712()
        {
            return CachedStrings[712] ?? DecodeString(712, 16060, 5);
        }

        public static string CachedString713()
        {
            return CachedStrings[713] ?? DecodeString(713, 16065, 53);
        }

        public static string CachedString714()
        {
            return CachedStrings[714] ?? DecodeString(714, 16118, 8);
        }

        public static string CachedString715()
        {
            return CachedStrings[715] ?? DecodeString(715, 16126, 10);
        }

        public static string CachedString716()
        {
            return CachedStrings[716] ?? DecodeString(716, 16136, 24);
        }

        public static string CachedString717()
        {
            return CachedStrings[717] ?? DecodeString(717, 16160, 8);
        }

        public static string CachedString718()
        {
            return CachedStrings[718] ?? DecodeString(718, 16168, 9);
        }

        public static string CachedString719()
        {
            return CachedStrings[719] ?? DecodeString(719, 16177, 10);
        }

        public static string CachedString720()
        {
            // This is a two-character entry at 16187, so slot 721 starts at 16189.
            return CachedStrings[720] ?? DecodeString(720, 16187, 2);
        }

        public static string CachedString721()
        {
            return CachedStrings[721] ?? DecodeString(721, 16189, 13);
        }

        public static string CachedString722()
        {
            return CachedStrings[722] ?? DecodeString(722, 16202, 46);
        }

        public static string CachedString723()
        {
            return CachedStrings[723] ?? DecodeString(723, 16248, 16);
        }

        public static string CachedString724()
        {
            return CachedStrings[724] ?? DecodeString(724, 16264, 54);
        }

        public static string CachedString725()
        {
            return CachedStrings[725] ?? DecodeString(725, 16318, 26);
        }

        public static string CachedString726()
        {
            return CachedStrings[726] ?? DecodeString(726, 16344, 16);
        }

        public static string CachedString727()
        {
            return CachedStrings[727] ?? DecodeString(727, 16360, 7);
        }

        public static string CachedString728()
        {
            return CachedStrings[728] ?? DecodeString(728, 16367, 9);
        }

        public static string CachedString729()
        {
            return CachedStrings[729] ?? DecodeString(729, 16376, 5);
        }

        public static string CachedString730()
        {
            return CachedStrings[730] ?? DecodeString(730, 16381, 27);
        }

        public static string CachedString731()
        {
            return CachedStrings[731] ?? DecodeString(731, 16408, 5);
        }

        public static string CachedString732()
        {
            return CachedStrings[732] ?? DecodeString(732, 16413, 21);
        }

        public static string CachedString733()
        {
            return CachedStrings[733] ?? DecodeString(733, 16434, 4);
        }

        public static string CachedString734()
        {
            return CachedStrings[734] ?? DecodeString(734, 16438, 12);
        }

        public static string CachedString735()
        {
            return CachedStrings[735] ?? DecodeString(735, 16450, 6);
        }

        public static string CachedString736()
        {
            return CachedStrings[736] ?? DecodeString(736, 16456, 5);
        }

        public static string CachedString737()
        {
            return CachedStrings[737] ?? DecodeString(737, 16461, 7);
        }

        public static string CachedString738()
        {
            return CachedStrings[738] ?? DecodeString(738, 16468, 7);
        }

        public static string CachedString739()
        {
            return CachedStrings[739] ?? DecodeString(739, 16475, 10);
        }

        public static string CachedString740()
        {
            return CachedStrings[740] ?? DecodeString(740, 16485, 8);
        }

        public static string CachedString741()
        {
            return CachedStrings[741] ?? DecodeString(741, 16493, 5);
        }

        public static string CachedString742()
        {
            return CachedStrings[742] ?? DecodeString(742, 16498, 6);
        }

        public static string CachedString743()
        {
            return CachedStrings[743] ?? DecodeString(743, 16504, 4);
        }

        public static string CachedString744()
        {
            return CachedStrings[744] ?? DecodeString(744, 16508, 4);
        }

        public static string CachedString745()
        {
            return CachedStrings[745] ?? DecodeString(745, 16512, 9);
        }

        public static string CachedString746()
        {
            return CachedStrings[746] ?? DecodeString(746, 16521, 13);
        }

        public static string CachedString747()
        {
            return CachedStrings[747] ?? DecodeString(747, 16534, 5);
        }

        public static string CachedString748()
        {
            // This is the last slot in the file, and it ends the packed run at 16539 + 4 = 16543.
            // Lengthening or shortening any earlier entry moves this start away from 16539.
            return CachedStrings[748] ?? DecodeString(748, 16539, 4);
        }
    }
}
