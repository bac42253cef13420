namespace Resources
{
	internal partial class StringTable
	{
		/// <summary>
		/// Every accessor in this file follows one pattern. It reads slot N of CachedStrings and
		/// returns it when it is non-null. Otherwise it calls DecodeString with the same N, a start
		/// offset into the packed store, and a length. The index passed to DecodeString must equal
		/// the slot that was read, and both must equal the number in the method name. If they
		/// differ, the accessor returns whatever sits in another slot. Here 16543 + 7 = 16550,
		/// which is exactly where entry 750 starts.
		/// </summary>
		public static string CachedString749() => StringTable.CachedStrings[749] ?? StringTable.DecodeString(749, 16543, 7);

		/// <summary>
		/// Offsets are chained: each entry starts where the previous one ends (start + length).
		/// Entry 750 spans 16550 to 16554, and 751 starts at 16554. Making one entry longer or
		/// shorter means shifting the offset of every later entry by the same amount. Otherwise the
		/// later entries decode from the wrong position.
		/// </summary>
		public static string CachedString750() => StringTable.CachedStrings[750] ?? StringTable.DecodeString(750, 16550, 4);

		/// <summary>
		/// The length argument is counted in the same units as the offset. Only the sum start +
		/// length is used to place the next entry, so 16554 + 4 = 16558 for entry 752.
		/// </summary>
		public static string CachedString751() => StringTable.CachedStrings[751] ?? StringTable.DecodeString(751, 16554, 4);

		public static string CachedString752() => StringTable.CachedStrings[752] ?? StringTable.DecodeString(752, 16558, 7);

		public static string CachedString753() => StringTable.CachedStrings[753] ?? StringTable.DecodeString(753, 16565, 5);

		public static string CachedString754() => StringTable.CachedStrings[754] ?? StringTable.DecodeString(754, 16570, 7);

		public static string CachedString755() => StringTable.CachedStrings[755] ?? StringTable.DecodeString(755, 16577, 6);

		public static string CachedString756() => StringTable.CachedStrings[756] ?? StringTable.DecodeString(756, 16583, 5);

		public static string CachedString757() => StringTable.CachedStrings[757] ?? StringTable.DecodeString(757, 16588, 9);

		public static string CachedString758() => StringTable.CachedStrings[758] ?? StringTable.DecodeString(758, 16597, 5);

		/// <summary>
		/// Two threads that both find slot 759 null both call DecodeString, because nothing in this
		/// accessor serializes the read and the decode. Each caller receives whatever its own
		/// DecodeString call returns.
		/// </summary>
		public static string CachedString759() => StringTable.CachedStrings[759] ?? StringTable.DecodeString(759, 16602, 14);

		public static string CachedString760() => StringTable.CachedStrings[760] ?? StringTable.DecodeString(760, 16616, 10);

		public static string CachedString761() => StringTable.CachedStrings[761] ?? StringTable.DecodeString(761, 16626, 3);

		public static string CachedString762() => StringTable.CachedStrings[762] ?? StringTable.DecodeString(762, 16629, 4);

		public static string CachedString763() => StringTable.CachedStrings[763] ?? StringTable.DecodeString(763, 16633, 8);

		public static string CachedString764() => StringTable.CachedStrings[764] ?? StringTable.DecodeString(764, 16641, 7);

		/// <summary>
		/// 16648 + 17 = 16665, the start of entry 766.
		/// </summary>
		public static string CachedString765() => StringTable.CachedStrings[765] ?? StringTable.DecodeString(765, 16648, 17);

		public static string CachedString766() => StringTable.CachedStrings[766] ?? StringTable.DecodeString(766, 16665, 13);

		public static string CachedString767() => StringTable.CachedStrings[767] ?? StringTable.DecodeString(767, 16678, 13);

		public static string CachedString768() => StringTable.CachedStrings[768] ?? StringTable.DecodeString(768, 16691, 26);

		public static string CachedString769() => StringTable.CachedStrings[769] ?? StringTable.DecodeString(769, 16717, 10);

		public static string CachedString770() => StringTable.CachedStrings[770] ?? StringTable.DecodeString(770, 16727, 7);

		public static string CachedString771() => StringTable.CachedStrings[771] ?? StringTable.DecodeString(771, 16734, 5);

		/// <summary>
		/// This is one of the longer entries, 60 units. The rule still holds: 16739 + 60 = 16799,
		/// the start of entry 773.
		/// </summary>
		public static string CachedString772() => StringTable.CachedStrings[772] ?? StringTable.DecodeString(772, 16739, 60);

		/// <summary>
		/// The null check, not the length, decides whether DecodeString runs. Any non-null value
		/// already in the slot is returned as is, whatever its length.
		/// </summary>
		public static string CachedString773() => StringTable.CachedStrings[773] ?? StringTable.DecodeString(773, 16799, 3);

		public static string CachedString774() => StringTable.CachedStrings[774] ?? StringTable.DecodeString(774, 16802, 18);

		public static string CachedString775() => StringTable.CachedStrings[775] ?? StringTable.DecodeString(775, 16820, 38);

		public static string CachedString776() => StringTable.CachedStrings[776] ?? StringTable.DecodeString(776, 16858, 21);

		public static string CachedString777() => StringTable.CachedStrings[777] ?? StringTable.DecodeString(777, 16879, 22);

		public static string CachedString778() => StringTable.CachedStrings[778] ?? StringTable.DecodeString(778, 16901, 5);

		public static string CachedString779() => StringTable.CachedStrings[779] ?? StringTable.DecodeString(779, 16906, 5);

		public static string CachedString780() => StringTable.CachedStrings[780] ?? StringTable.DecodeString(780, 16911, 8);

		public static string CachedString781() => StringTable.CachedStrings[781] ?? StringTable.DecodeString(781, 16919, 4);

		public static string CachedString782() => StringTable.CachedStrings[782] ?? StringTable.DecodeString(782, 16923, 6);

		public static string CachedString783() => StringTable.CachedStrings[783] ?? StringTable.DecodeString(783, 16929, 7);

		public static string CachedString784() => StringTable.CachedStrings[784] ?? StringTable.DecodeString(784, 16936, 20);

		public static string CachedString785() => StringTable.CachedStrings[785] ?? StringTable.DecodeString(785, 16956, 11);

		/// <summary>
		/// 16967 + 32 = 16999, the start of entry 787.
		/// </summary>
		public static string CachedString786() => StringTable.CachedStrings[786] ?? StringTable.DecodeString(786, 16967, 32);

		public static string CachedString787() => StringTable.CachedStrings[787] ?? StringTable.DecodeString(787, 16999, 6);

		public static string CachedString788() => StringTable.CachedStrings[788] ?? StringTable.DecodeString(788, 17005, 18);

		public static string CachedString789() => StringTable.CachedStrings[789] ?? StringTable.DecodeString(789, 17023, 5);

		public static string CachedString790() => StringTable.CachedStrings[790] ?? StringTable.DecodeString(790, 17028, 16);

		public static string CachedString791() => StringTable.CachedStrings[791] ?? StringTable.DecodeString(791, 17044, 7);

		public static string CachedString792() => StringTable.CachedStrings[792] ?? StringTable.DecodeString(792, 17051, 23);

		public static string CachedString793() => StringTable.CachedStrings[793] ?? StringTable.DecodeString(793, 17074, 8);

		/// <summary>
		/// At 254 units this is among the largest entries in the file. 17082 + 254 = 17336, which
		/// is where entry 795 begins. No gap or padding separates neighbouring entries.
		/// </summary>
		public static string CachedString794() => StringTable.CachedStrings[794] ?? StringTable.DecodeString(794, 17082, 254);

		public static string CachedString795() => StringTable.CachedStrings[795] ?? StringTable.DecodeString(795, 17336, 27);

		/// <summary>
		/// If DecodeString leaves slot 796 null, this accessor calls DecodeString again on every
		/// call. The null-coalescing form has no other way to remember that decoding already
		/// happened.
		/// </summary>
		public static string CachedString796() => StringTable.CachedStrings[796] ?? StringTable.DecodeString(796, 17363, 5);

		public static string CachedString797() => StringTable.CachedStrings[797] ?? StringTable.DecodeString(797, 17368, 4);

		public static string CachedString798() => StringTable.CachedStrings[798] ?? StringTable.DecodeString(798, 17372, 70);

		public static string CachedString799() => StringTable.CachedStrings[799] ?? StringTable.DecodeString(799, 17442, 11);

		/// <summary>
		/// 17453 + 59 = 17512, the start of entry 801. Long and short entries sit side by side
		/// without alignment.
		/// </summary>
		public static string CachedString800() => StringTable.CachedStrings[800] ?? StringTable.DecodeString(800, 17453, 59);

		public static string CachedString801() => StringTable.CachedStrings[801] ?? StringTable.DecodeString(801, 17512, 11);

		public static string CachedString802() => StringTable.CachedStrings[802] ?? StringTable.DecodeString(802, 17523, 6);

		public static string CachedString803() => StringTable.CachedStrings[803] ?? StringTable.DecodeString(803, 17529, 46);

		public static string CachedString804() => StringTable.CachedStrings[804] ?? StringTable.DecodeString(804, 17575, 27);

		public static string CachedString805() => StringTable.CachedStrings[805] ?? StringTable.DecodeString(805, 17602, 38);

		/// <summary>
		/// 17640 + 78 = 17718, the start of entry 807.
		/// </summary>
		public static string CachedString806() => StringTable.CachedStrings[806] ?? StringTable.DecodeString(806, 17640, 78);

		public static string CachedString807() => StringTable.CachedStrings[807] ?? StringTable.DecodeString(807, 17718, 26);

		public static string CachedString808() => StringTable.CachedStrings[808] ?? StringTable.DecodeString(808, 17744, 75);

		public static string CachedString809() => StringTable.CachedStrings[809] ?? StringTable.DecodeString(809, 17819, 5);

		public static string CachedString810() => StringTable.CachedStrings[810] ?? StringTable.DecodeString(810, 17824, 20);

		public static string CachedString811() => StringTable.CachedStrings[811] ?? StringTable.DecodeString(811, 17844, 55);

		public static string CachedString812() => StringTable.CachedStrings[812] ?? StringTable.DecodeString(812, 17899, 12);

		public static string CachedString813() => StringTable.CachedStrings[813] ?? StringTable.DecodeString(813, 17911, 7);

		public static string CachedString814() => StringTable.CachedStrings[814] ?? StringTable.DecodeString(814, 17918, 10);

		public static string CachedString815() => StringTable.CachedStrings[815] ?? StringTable.DecodeString(815, 17928, 8);

		public static string CachedString816() => StringTable.CachedStrings[816] ?? StringTable.DecodeString(816, 17936, 15);

		public static string CachedString817() => StringTable.CachedStrings[817] ?? StringTable.DecodeString(817, 17951, 13);

		public static string CachedString818() => StringTable.CachedStrings[818] ?? StringTable.DecodeString(818, 17964, 16);

		public static string CachedString819() => StringTable.CachedStrings[819] ?? StringTable.DecodeString(819, 17980, 52);

		public static string CachedString820() => StringTable.CachedStrings[820] ?? StringTable.DecodeString(820, 18032, 21);

		public static string CachedString821() => StringTable.CachedStrings[821] ?? StringTable.DecodeString(821, 18053, 11);

		public static string CachedString822() => StringTable.CachedStrings[822] ?? StringTable.DecodeString(822, 18064, 53);

		public static string CachedString823() => StringTable.CachedStrings[823] ?? StringTable.DecodeString(823, 18117, 22);

		public static string CachedString824() => StringTable.CachedStrings[824] ?? StringTable.DecodeString(824, 18139, 4);

		public static string CachedString825() => StringTable.CachedStrings[825] ?? StringTable.DecodeString(825, 18143, 15);

		public static string CachedString826() => StringTable.CachedStrings[826] ?? StringTable.DecodeString(826, 18158, 17);

		public static string CachedString827() => StringTable.CachedStrings[827] ?? StringTable.DecodeString(827, 18175, 30);

		public static string CachedString828() => StringTable.CachedStrings[828] ?? StringTable.DecodeString(828, 18205, 73);

		public static string CachedString829() => StringTable.CachedStrings[829] ?? StringTable.DecodeString(829, 18278, 20);

		public static string CachedString830() => StringTable.CachedStrings[830] ?? StringTable.DecodeString(830, 18298, 23);

		public static string CachedString831() => StringTable.CachedStrings[831] ?? StringTable.DecodeString(831, 18321, 5);

		public static string CachedString832() => StringTable.CachedStrings[832] ?? StringTable.DecodeString(832, 18326, 7);

		/// <summary>
		/// A length of 2 here, from 18333 to 18335. Very short entries are packed the same way as
		/// long ones.
		/// </summary>
		public static string CachedString833() => StringTable.CachedStrings[833] ?? StringTable.DecodeString(833, 18333, 2);

		public static string CachedString834() => StringTable.CachedStrings[834] ?? StringTable.DecodeString(834, 18335, 18);

		public static string CachedString835() => StringTable.CachedStrings[835] ?? StringTable.DecodeString(835, 18353, 22);

		public static string CachedString836() => StringTable.CachedStrings[836] ?? StringTable.DecodeString(836, 18375, 20);

		public static string CachedString837() => StringTable.CachedStrings[837] ?? StringTable.DecodeString(837, 18395, 6);

		public static string CachedString838() => StringTable.CachedStrings[838] ?? StringTable.DecodeString(838, 18401, 5);

		public static string CachedString839() => StringTable.CachedStrings[839] ?? StringTable.DecodeString(839, 18406, 21);

		public static string CachedString840() => StringTable.CachedStrings[840] ?? StringTable.DecodeString(840, 18427, 22);

		public static string CachedString841() => StringTable.CachedStrings[841] ?? StringTable.DecodeString(841, 18449, 35);

		public static string CachedString842() => StringTable.CachedStrings[842] ?? StringTable.DecodeString(842, 18484, 29);

		public static string CachedString843() => StringTable.CachedStrings[843] ?? StringTable.DecodeString(843, 18513, 27);

		public static string CachedString844() => StringTable.CachedStrings[844] ?? StringTable.DecodeString(844, 18540, 7);

		public static string CachedString845() => StringTable.CachedStrings[845] ?? StringTable.DecodeString(845, 18547, 7);

		public static string CachedString846() => StringTable.CachedStrings[846] ?? StringTable.DecodeString(846, 18554, 4);

		public static string CachedString847() => StringTable.CachedStrings[847] ?? StringTable.DecodeString(847, 18558, 12);

		public static string CachedString848() => StringTable.CachedStrings[848] ?? StringTable.DecodeString(848, 18570, 10);

		public static string CachedString849() => StringTable.CachedStrings[849] ?? StringTable.DecodeString(849, 18580, 12);

		public static string CachedString850() => StringTable.CachedStrings[850] ?? StringTable.DecodeString(850, 18592, 9);

		public static string CachedString851() => StringTable.CachedStrings[851] ?? StringTable.DecodeString(851, 18601, 15);

		public static string CachedString852() => StringTable.CachedStrings[852] ?? StringTable.DecodeString(852, 18616, 25);

		public static string CachedString853() => StringTable.CachedStrings[853] ?? StringTable.DecodeString(853, 18641, 53);

		public static string CachedString854() => StringTable.CachedStrings[854] ?? StringTable.DecodeString(854, 18694, 8);

		public static string CachedString855() => StringTable.CachedStrings[855] ?? StringTable.DecodeString(855, 18702, 45);

		public static string CachedString856() => StringTable.CachedStrings[856] ?? StringTable.DecodeString(856, 18747, 63);

		public static string CachedString857() => StringTable.CachedStrings[857] ?? StringTable.DecodeString(857, 18810, 20);

		/// <summary>
		/// 18830 + 54 = 18884, the start of entry 859.
		/// </summary>
		public static string CachedString858() => StringTable.CachedStrings[858] ?? StringTable.DecodeString(858, 18830, 54);

		public static string CachedString859() => StringTable.CachedStrings[859] ?? StringTable.DecodeString(859, 18884, 11);

		public static string CachedString860() => StringTable.CachedStrings[860] ?? StringTable.DecodeString(860, 18895, 11);

		public static string CachedString861() => StringTable.CachedStrings[861] ?? StringTable.DecodeString(861, 18906, 5);

		public static string CachedString862() => StringTable.CachedStrings[862] ?? StringTable.DecodeString(862, 18911, 31);

		public static string CachedString863() => StringTable.CachedStrings[863] ?? StringTable.DecodeString(863, 18942, 7);

		public static string CachedString864() => StringTable.CachedStrings[864] ?? StringTable.DecodeString(864, 18949, 4);

		public static string CachedString865() => StringTable.CachedStrings[865] ?? StringTable.DecodeString(865, 18953, 11);

		public static string CachedString866() => StringTable.CachedStrings[866] ?? StringTable.DecodeString(866, 18964, 52);

		public static string CachedString867() => StringTable.CachedStrings[867] ?? StringTable.DecodeString(867, 19016, 20);

		public static string CachedString868() => StringTable.CachedStrings[868] ?? StringTable.DecodeString(868, 19036, 24);

		public static string CachedString869() => StringTable.CachedStrings[869] ?? StringTable.DecodeString(869, 19060, 2);

		/// <summary>
		/// A single-unit entry: it starts at 19062 and entry 871 begins at 19063. A length of 1
		/// still advances the chain by one.
		/// </summary>
		public static string CachedString870() => StringTable.CachedStrings[870] ?? StringTable.DecodeString(870, 19062, 1);

		public static string CachedString871() => StringTable.CachedStrings[871] ?? StringTable.DecodeString(871, 19063, 58);

		public static string CachedString872() => StringTable.CachedStrings[872] ?? StringTable.DecodeString(872, 19121, 47);

		public static string CachedString873() => StringTable.CachedStrings[873] ?? StringTable.DecodeString(873, 19168, 35);

		public static string CachedString874() => StringTable.CachedStrings[874] ?? StringTable.DecodeString(874, 19203, 4);

		public static string CachedString875() => StringTable.CachedStrings[875] ?? StringTable.DecodeString(875, 19207, 5);

		/// <summary>
		/// Another single-unit entry, 19212 to 19213. These short entries follow the same slot and
		/// offset rules as every other entry.
		/// </summary>
		public static string CachedString876() => StringTable.CachedStrings[876] ?? StringTable.DecodeString(876, 19212, 1);

		public static string CachedString877() => StringTable.CachedStrings[877] ?? StringTable.DecodeString(877, 19213, 10);

		public static string CachedString878() => StringTable.CachedStrings[878] ?? StringTable.DecodeString(878, 19223, 25);

		public static string CachedString879() => StringTable.CachedStrings[879] ?? StringTable.DecodeString(879, 19248, 44);

		public static string CachedString880() => StringTable.CachedStrings[880] ?? StringTable.DecodeString(880, 19292, 34);

		public static string CachedString881() => StringTable.CachedStrings[881] ?? StringTable.DecodeString(881, 19326, 29);

		public static string CachedString882() => StringTable.CachedStrings[882] ?? StringTable.DecodeString(882, 19355, 22);

		public static string CachedString883() => StringTable.CachedStrings[883] ?? StringTable.DecodeString(883, 19377, 11);

		public static string CachedString884() => StringTable.CachedStrings[884] ?? StringTable.DecodeString(884, 19388, 15);

		public static string CachedString885() => StringTable.CachedStrings[885] ?? StringTable.DecodeString(885, 19403, 21);

		/// <summary>
		/// 19424 + 74 = 19498, the start of entry 887.
		/// </summary>
		public static string CachedString886() => StringTable.CachedStrings[886] ?? StringTable.DecodeString(886, 19424, 74);

		public static string CachedString887() => StringTable.CachedStrings[887] ?? StringTable.DecodeString(887, 19498, 56);

		public static string CachedString888() => StringTable.CachedStrings[888] ?? StringTable.DecodeString(888, 19554, 10);

		/// <summary>
		/// 19564 + 133 = 19697, which is the start of entry 890.
		/// </summary>
		public static string CachedString889() => StringTable.CachedStrings[889] ?? StringTable.DecodeString(889, 19564, 133);

		public static string CachedString890() => StringTable.CachedStrings[890] ?? StringTable.DecodeString(890, 19697, 9);

		public static string CachedString891() => StringTable.CachedStrings[891] ?? StringTable.DecodeString(891, 19706, 4);

		public static string CachedString892() => StringTable.CachedStrings[892] ?? StringTable.DecodeString(892, 19710, 25);

		public static string CachedString893() => StringTable.CachedStrings[893] ?? StringTable.DecodeString(893, 19735, 24);

		public static string CachedString894() => StringTable.CachedStrings[894] ?? StringTable.DecodeString(894, 19759, 27);

		public static string CachedString895() => StringTable.CachedStrings[895] ?? StringTable.DecodeString(895, 19786, 42);

		public static string CachedString896() => StringTable.CachedStrings[896] ?? StringTable.DecodeString(896, 19828, 22);

		public static string CachedString897() => StringTable.CachedStrings[897] ?? StringTable.DecodeString(897, 19850, 44);

		public static string CachedString898() => StringTable.CachedStrings[898] ?? StringTable.DecodeString(898, 19894, 26);

		public static string CachedString899() => StringTable.CachedStrings[899] ?? StringTable.DecodeString(899, 19920, 2);

		public static string CachedString900() => StringTable.CachedStrings[900] ?? StringTable.DecodeString(900, 19922, 39);

		public static string CachedString901() => StringTable.CachedStrings[901] ?? StringTable.DecodeString(901, 19961, 20);

		public static string CachedString902() => StringTable.CachedStrings[902] ?? StringTable.DecodeString(902, 19981, 2);

		public static string CachedString903() => StringTable.CachedStrings[903] ?? StringTable.DecodeString(903, 19983, 26);

		public static string CachedString904() => StringTable.CachedStrings[904] ?? StringTable.DecodeString(904, 20009, 78);

		public static string CachedString905() => StringTable.CachedStrings[905] ?? StringTable.DecodeString(905, 20087, 13);

		public static string CachedString906() => StringTable.CachedStrings[906] ?? StringTable.DecodeString(906, 20100, 6);

		public static string CachedString907() => StringTable.CachedStrings[907] ?? StringTable.DecodeString(907, 20106, 10);

		public static string CachedString908() => StringTable.CachedStrings[908] ?? StringTable.DecodeString(908, 20116, 8);

		public static string CachedString909() => StringTable.CachedStrings[909] ?? StringTable.DecodeString(909, 20124, 7);

		public static string CachedString910() => StringTable.CachedStrings[910] ?? StringTable.DecodeString(910, 20131, 2);

		public static string CachedString911() => StringTable.CachedStrings[911] ?? StringTable.DecodeString(911, 20133, 26);

		public static string CachedString912() => StringTable.CachedStrings[912] ?? StringTable.DecodeString(912, 20159, 12);

		public static string CachedString913() => StringTable.CachedStrings[913] ?? StringTable.DecodeString(913, 20171, 6);

		/// <summary>
		/// A single-unit entry at 20177. Entry 915 follows at 20178.
		/// </summary>
		public static string CachedString914() => StringTable.CachedStrings[914] ?? StringTable.DecodeString(914, 20177, 1);

		public static string CachedString915() => StringTable.CachedStrings[915] ?? StringTable.DecodeString(915, 20178, 3);

		public static string CachedString916() => StringTable.CachedStrings[916] ?? StringTable.DecodeString(916, 20181, 2);

		public static string CachedString917() => StringTable.CachedStrings[917] ?? StringTable.DecodeString(917, 20183, 15);

		public static string CachedString918() => StringTable.CachedStrings[918] ?? StringTable.DecodeString(918, 20198, 24);

		public static string CachedString919() => StringTable.CachedStrings[919] ?? StringTable.DecodeString(919, 20222, 5);

		public static string CachedString920() => StringTable.CachedStrings[920] ?? StringTable.DecodeString(920, 20227, 67);

		public static string CachedString921() => StringTable.CachedStrings[921] ?? StringTable.DecodeString(921, 20294, 47);

		public static string CachedString922() => StringTable.CachedStrings[922] ?? StringTable.DecodeString(922, 20341, 3);

		/// <summary>
		/// Entries 923 to 926 are four consecutive single-unit entries at 20344, 20345, 20346 and
		/// 20347. Reordering them without also swapping their offsets would swap the strings the
		/// four accessors return.
		/// </summary>
		public static string CachedString923() => StringTable.CachedStrings[923] ?? StringTable.DecodeString(923, 20344, 1);

		public static string CachedString924() => StringTable.CachedStrings[924] ?? StringTable.DecodeString(924, 20345, 1);

		public static string CachedString925() => StringTable.CachedStrings[925] ?? StringTable.DecodeString(925, 20346, 1);

		public static string CachedString926() => StringTable.CachedStrings[926] ?? StringTable.DecodeString(926, 20347, 1);

		/// <summary>
		/// Entry 927 starts right after that run, at 20348. Its 28 units end at 20376, where entry
		/// 928 starts.
		/// </summary>
		public static string CachedString927() => StringTable.CachedStrings[927] ?? StringTable.DecodeString(927, 20348, 28);

		/// <summary>
		/// Entries 928 and 929 are single-unit entries at 20376 and 20377. Entry 930 follows at
		/// 20378.
		/// </summary>
		public static string CachedString928() => StringTable.CachedStrings[928] ?? StringTable.DecodeString(928, 20376, 1);

		public static string CachedString929() => StringTable.CachedStrings[929] ?? StringTable.DecodeString(929, 20377, 1);

		public static string CachedString930() => StringTable.CachedStrings[930] ?? StringTable.DecodeString(930, 20378, 9);

		/// <summary>
		/// 20387 + 89 = 20476, the start of entry 932.
		/// </summary>
		public static string CachedString931() => StringTable.CachedStrings[931] ?? StringTable.DecodeString(931, 20387, 89);

		public static string CachedString932() => StringTable.CachedStrings[932] ?? StringTable.DecodeString(932, 20476, 28);

		public static string CachedString933() => StringTable.CachedStrings[933] ?? StringTable.DecodeString(933, 20504, 29);

		public static string CachedString934() => StringTable.CachedStrings[934] ?? StringTable.DecodeString(934, 20533, 53);

		public static string CachedString935() => StringTable.CachedStrings[935] ?? StringTable.DecodeString(935, 20586, 19);

		public static string CachedString936() => StringTable.CachedStrings[936] ?? StringTable.DecodeString(936, 20605, 4);

		public static string CachedString937() => StringTable.CachedStrings[937] ?? StringTable.DecodeString(937, 20609, 9);

		public static string CachedString938() => StringTable.CachedStrings[938] ?? StringTable.DecodeString(938, 20618, 57);

		public static string CachedString939() => StringTable.CachedStrings[939] ?? StringTable.DecodeString(939, 20675, 9);

		public static string CachedString940() => StringTable.CachedStrings[940] ?? StringTable.DecodeString(940, 20684, 2);

		public static string CachedString941() => StringTable.CachedStrings[941] ?? StringTable.DecodeString(941, 20686, 3);

		public static string CachedString942() => StringTable.CachedStrings[942] ?? StringTable.DecodeString(942, 20689, 5);

		public static string CachedString943() => StringTable.CachedStrings[943] ?? StringTable.DecodeString(943, 20694, 36);

		public static string CachedString944() => StringTable.CachedStrings[944] ?? StringTable.DecodeString(944, 20730, 8);

		public static string CachedString945() => StringTable.CachedStrings[945] ?? StringTable.DecodeString(945, 20738, 80);

		/// <summary>
		/// The longest entry in this file, 358 units: 20818 + 358 = 21176, the start of entry 947.
		/// A length change here moves the offsets of all of 947 to 1086.
		/// </summary>
		public static string CachedString946() => StringTable.CachedStrings[946] ?? StringTable.DecodeString(946, 20818, 358);

		/// <summary>
		/// 21176 + 162 = 21338, the start of entry 948.
		/// </summary>
		public static string CachedString947() => StringTable.CachedStrings[947] ?? StringTable.DecodeString(947, 21176, 162);

		public static string CachedString948() => StringTable.CachedStrings[948] ?? StringTable.DecodeString(948, 21338, 84);

		public static string CachedString949() => StringTable.CachedStrings[949] ?? StringTable.DecodeString(949, 21422, 40);

		/// <summary>
		/// 21462 + 95 = 21557, the start of entry 951.
		/// </summary>
		public static string CachedString950() => StringTable.CachedStrings[950] ?? StringTable.DecodeString(950, 21462, 95);

		public static string CachedString951() => StringTable.CachedStrings[951] ?? StringTable.DecodeString(951, 21557, 22);

		public static string CachedString952() => StringTable.CachedStrings[952] ?? StringTable.DecodeString(952, 21579, 11);

		public static string CachedString953() => StringTable.CachedStrings[953] ?? StringTable.DecodeString(953, 21590, 11);

		public static string CachedString954() => StringTable.CachedStrings[954] ?? StringTable.DecodeString(954, 21601, 3);

		public static string CachedString955() => StringTable.CachedStrings[955] ?? StringTable.DecodeString(955, 21604, 21);

		/// <summary>
		/// 21625 + 111 = 21736, the start of entry 957.
		/// </summary>
		public static string CachedString956() => StringTable.CachedStrings[956] ?? StringTable.DecodeString(956, 21625, 111);

		public static string CachedString957() => StringTable.CachedStrings[957] ?? StringTable.DecodeString(957, 21736, 7);

		public static string CachedString958() => StringTable.CachedStrings[958] ?? StringTable.DecodeString(958, 21743, 19);

		public static string CachedString959() => StringTable.CachedStrings[959] ?? StringTable.DecodeString(959, 21762, 8);

		public static string CachedString960() => StringTable.CachedStrings[960] ?? StringTable.DecodeString(960, 21770, 20);

		public static string CachedString961() => StringTable.CachedStrings[961] ?? StringTable.DecodeString(961, 21790, 16);

		public static string CachedString962() => StringTable.CachedStrings[962] ?? StringTable.DecodeString(962, 21806, 11);

		/// <summary>
		/// A 240-unit entry: 21817 + 240 = 22057, which is where entry 964 begins.
		/// </summary>
		public static string CachedString963() => StringTable.CachedStrings[963] ?? StringTable.DecodeString(963, 21817, 240);

		public static string CachedString964() => StringTable.CachedStrings[964] ?? StringTable.DecodeString(964, 22057, 70);

		public static string CachedString965() => StringTable.CachedStrings[965] ?? StringTable.DecodeString(965, 22127, 45);

		public static string CachedString966() => StringTable.CachedStrings[966] ?? StringTable.DecodeString(966, 22172, 27);

		public static string CachedString967() => StringTable.CachedStrings[967] ?? StringTable.DecodeString(967, 22199, 37);

		public static string CachedString968() => StringTable.CachedStrings[968] ?? StringTable.DecodeString(968, 22236, 8);

		public static string CachedString969() => StringTable.CachedStrings[969] ?? StringTable.DecodeString(969, 22244, 10);

		public static string CachedString970() => StringTable.CachedStrings[970] ?? StringTable.DecodeString(970, 22254, 10);

		public static string CachedString971() => StringTable.CachedStrings[971] ?? StringTable.DecodeString(971, 22264, 8);

		public static string CachedString972() => StringTable.CachedStrings[972] ?? StringTable.DecodeString(972, 22272, 7);

		public static string CachedString973() => StringTable.CachedStrings[973] ?? StringTable.DecodeString(973, 22279, 3);

		/// <summary>
		/// Entries 973 to 975 are 3, 2 and 3 units long, from 22279 to 22287. Entry 976 starts at
		/// 22287.
		/// </summary>
		public static string CachedString974() => StringTable.CachedStrings[974] ?? StringTable.DecodeString(974, 22282, 2);

		public static string CachedString975() => StringTable.CachedStrings[975] ?? StringTable.DecodeString(975, 22284, 3);

		public static string CachedString976() => StringTable.CachedStrings[976] ?? StringTable.DecodeString(976, 22287, 8);

		public static string CachedString977() => StringTable.CachedStrings[977] ?? StringTable.DecodeString(977, 22295, 3);

		public static string CachedString978() => StringTable.CachedStrings[978] ?? StringTable.DecodeString(978, 22298, 11);

		public static string CachedString979() => StringTable.CachedStrings[979] ?? StringTable.DecodeString(979, 22309, 9);

		public static string CachedString980() => StringTable.CachedStrings[980] ?? StringTable.DecodeString(980, 22318, 3);

		public static string CachedString981() => StringTable.CachedStrings[981] ?? StringTable.DecodeString(981, 22321, 3);

		public static string CachedString982() => StringTable.CachedStrings[982] ?? StringTable.DecodeString(982, 22324, 12);

		public static string CachedString983() => StringTable.CachedStrings[983] ?? StringTable.DecodeString(983, 22336, 79);

		public static string CachedString984() => StringTable.CachedStrings[984] ?? StringTable.DecodeString(984, 22415, 21);

		public static string CachedString985() => StringTable.CachedStrings[985] ?? StringTable.DecodeString(985, 22436, 32);

		public static string CachedString986() => StringTable.CachedStrings[986] ?? StringTable.DecodeString(986, 22468, 77);

		public static string CachedString987() => StringTable.CachedStrings[987] ?? StringTable.DecodeString(987, 22545, 29);

		public static string CachedString988() => StringTable.CachedStrings[988] ?? StringTable.DecodeString(988, 22574, 5);

		public static string CachedString989() => StringTable.CachedStrings[989] ?? StringTable.DecodeString(989, 22579, 5);

		public static string CachedString990() => StringTable.CachedStrings[990] ?? StringTable.DecodeString(990, 22584, 5);

		public static string CachedString991() => StringTable.CachedStrings[991] ?? StringTable.DecodeString(991, 22589, 4);

		public static string CachedString992() => StringTable.CachedStrings[992] ?? StringTable.DecodeString(992, 22593, 4);

		public static string CachedString993() => StringTable.CachedStrings[993] ?? StringTable.DecodeString(993, 22597, 78);

		public static string CachedString994() => StringTable.CachedStrings[994] ?? StringTable.DecodeString(994, 22675, 47);

		public static string CachedString995() => StringTable.CachedStrings[995] ?? StringTable.DecodeString(995, 22722, 28);

		public static string CachedString996() => StringTable.CachedStrings[996] ?? StringTable.DecodeString(996, 22750, 20);

		public static string CachedString997() => StringTable.CachedStrings[997] ?? StringTable.DecodeString(997, 22770, 70);

		public static string CachedString998() => StringTable.CachedStrings[998] ?? StringTable.DecodeString(998, 22840, 10);

		public static string CachedString999() => StringTable.CachedStrings[999] ?? StringTable.DecodeString(999, 22850, 18);

		/// <summary>
		/// From here the method names and indices have four digits. Slot 1000 must be within the
		/// bounds of CachedStrings, or the indexer throws IndexOutOfRangeException before the null
		/// check runs.
		/// </summary>
		public static string CachedString1000() => StringTable.CachedStrings[1000] ?? StringTable.DecodeString(1000, 22868, 3);

		public static string CachedString1001() => StringTable.CachedStrings[1001] ?? StringTable.DecodeString(1001, 22871, 25);

		public static string CachedString1002() => StringTable.CachedStrings[1002] ?? StringTable.DecodeString(1002, 22896, 3);

		public static string CachedString1003() => StringTable.CachedStrings[1003] ?? StringTable.DecodeString(1003, 22899, 5);

		public static string CachedString1004() => StringTable.CachedStrings[1004] ?? StringTable.DecodeString(1004, 22904, 50);

		public static string CachedString1005() => StringTable.CachedStrings[1005] ?? StringTable.DecodeString(1005, 22954, 24);

		public static string CachedString1006() => StringTable.CachedStrings[1006] ?? StringTable.DecodeString(1006, 22978, 26);

		public static string CachedString1007() => StringTable.CachedStrings[1007] ?? StringTable.DecodeString(1007, 23004, 58);

		public static string CachedString1008() => StringTable.CachedStrings[1008] ?? StringTable.DecodeString(1008, 23062, 32);

		public static string CachedString1009() => StringTable.CachedStrings[1009] ?? StringTable.DecodeString(1009, 23094, 40);

		public static string CachedString1010() => StringTable.CachedStrings[1010] ?? StringTable.DecodeString(1010, 23134, 68);

		/// <summary>
		/// 23202 + 86 = 23288, the start of entry 1012.
		/// </summary>
		public static string CachedString1011() => StringTable.CachedStrings[1011] ?? StringTable.DecodeString(1011, 23202, 86);

		public static string CachedString1012() => StringTable.CachedStrings[1012] ?? StringTable.DecodeString(1012, 23288, 9);

		public static string CachedString1013() => StringTable.CachedStrings[1013] ?? StringTable.DecodeString(1013, 23297, 38);

		public static string CachedString1014() => StringTable.CachedStrings[1014] ?? StringTable.DecodeString(1014, 23335, 25);

		public static string CachedString1015() => StringTable.CachedStrings[1015] ?? StringTable.DecodeString(1015, 23360, 8);

		/// <summary>
		/// 23368 + 136 = 23504, the start of entry 1017.
		/// </summary>
		public static string CachedString1016() => StringTable.CachedStrings[1016] ?? StringTable.DecodeString(1016, 23368, 136);

		public static string CachedString1017() => StringTable.CachedStrings[1017] ?? StringTable.DecodeString(1017, 23504, 50);

		public static string CachedString1018() => StringTable.CachedStrings[1018] ?? StringTable.DecodeString(1018, 23554, 26);

		public static string CachedString1019() => StringTable.CachedStrings[1019] ?? StringTable.DecodeString(1019, 23580, 15);

		public static string CachedString1020() => StringTable.CachedStrings[1020] ?? StringTable.DecodeString(1020, 23595, 5);

		public static string CachedString1021() => StringTable.CachedStrings[1021] ?? StringTable.DecodeString(1021, 23600, 6);

		public static string CachedString1022() => StringTable.CachedStrings[1022] ?? StringTable.DecodeString(1022, 23606, 27);

		public static string CachedString1023() => StringTable.CachedStrings[1023] ?? StringTable.DecodeString(1023, 23633, 31);

		/// <summary>
		/// The index 1024 is only a slot number. Its offset, 23664, follows from entry 1023: 23633
		/// + 31 = 23664.
		/// </summary>
		public static string CachedString1024() => StringTable.CachedStrings[1024] ?? StringTable.DecodeString(1024, 23664, 4);

		/// <summary>
		/// 23668 + 84 = 23752, the start of entry 1026.
		/// </summary>
		public static string CachedString1025() => StringTable.CachedStrings[1025] ?? StringTable.DecodeString(1025, 23668, 84);

		public static string CachedString1026() => StringTable.CachedStrings[1026] ?? StringTable.DecodeString(1026, 23752, 49);

		public static string CachedString1027() => StringTable.CachedStrings[1027] ?? StringTable.DecodeString(1027, 23801, 23);

		public static string CachedString1028() => StringTable.CachedStrings[1028] ?? StringTable.DecodeString(1028, 23824, 15);

		public static string CachedString1029() => StringTable.CachedStrings[1029] ?? StringTable.DecodeString(1029, 23839, 75);

		public static string CachedString1030() => StringTable.CachedStrings[1030] ?? StringTable.DecodeString(1030, 23914, 11);

		public static string CachedString1031() => StringTable.CachedStrings[1031] ?? StringTable.DecodeString(1031, 23925, 14);

		public static string CachedString1032() => StringTable.CachedStrings[1032] ?? StringTable.DecodeString(1032, 23939, 4);

		public static string CachedString1033() => StringTable.CachedStrings[1033] ?? StringTable.DecodeString(1033, 23943, 14);

		public static string CachedString1034() => StringTable.CachedStrings[1034] ?? StringTable.DecodeString(1034, 23957, 21);

		public static string CachedString1035() => StringTable.CachedStrings[1035] ?? StringTable.DecodeString(1035, 23978, 14);

		public static string CachedString1036() => StringTable.CachedStrings[1036] ?? StringTable.DecodeString(1036, 23992, 17);

		public static string CachedString1037() => StringTable.CachedStrings[1037] ?? StringTable.DecodeString(1037, 24009, 25);

		public static string CachedString1038() => StringTable.CachedStrings[1038] ?? StringTable.DecodeString(1038, 24034, 9);

		public static string CachedString1039() => StringTable.CachedStrings[1039] ?? StringTable.DecodeString(1039, 24043, 5);

		public static string CachedString1040() => StringTable.CachedStrings[1040] ?? StringTable.DecodeString(1040, 24048, 5);

		public static string CachedString1041() => StringTable.CachedStrings[1041] ?? StringTable.DecodeString(1041, 24053, 3);

		public static string CachedString1042() => StringTable.CachedStrings[1042] ?? StringTable.DecodeString(1042, 24056, 6);

		public static string CachedString1043() => StringTable.CachedStrings[1043] ?? StringTable.DecodeString(1043, 24062, 13);

		public static string CachedString1044() => StringTable.CachedStrings[1044] ?? StringTable.DecodeString(1044, 24075, 13);

		public static string CachedString1045() => StringTable.CachedStrings[1045] ?? StringTable.DecodeString(1045, 24088, 10);

		public static string CachedString1046() => StringTable.CachedStrings[1046] ?? StringTable.DecodeString(1046, 24098, 52);

		public static string CachedString1047() => StringTable.CachedStrings[1047] ?? StringTable.DecodeString(1047, 24150, 11);

		public static string CachedString1048() => StringTable.CachedStrings[1048] ?? StringTable.DecodeString(1048, 24161, 12);

		public static string CachedString1049() => StringTable.CachedStrings[1049] ?? StringTable.DecodeString(1049, 24173, 7);

		public static string CachedString1050() => StringTable.CachedStrings[1050] ?? StringTable.DecodeString(1050, 24180, 12);

		public static string CachedString1051() => StringTable.CachedStrings[1051] ?? StringTable.DecodeString(1051, 24192, 32);

		public static string CachedString1052() => StringTable.CachedStrings[1052] ?? StringTable.DecodeString(1052, 24224, 26);

		public static string CachedString1053() => StringTable.CachedStrings[1053] ?? StringTable.DecodeString(1053, 24250, 7);

		public static string CachedString1054() => StringTable.CachedStrings[1054] ?? StringTable.DecodeString(1054, 24257, 30);

		public static string CachedString1055() => StringTable.CachedStrings[1055] ?? StringTable.DecodeString(1055, 24287, 14);

		public static string CachedString1056() => StringTable.CachedStrings[1056] ?? StringTable.DecodeString(1056, 24301, 29);

		public static string CachedString1057() => StringTable.CachedStrings[1057] ?? StringTable.DecodeString(1057, 24330, 24);

		public static string CachedString1058() => StringTable.CachedStrings[1058] ?? StringTable.DecodeString(1058, 24354, 35);

		public static string CachedString1059() => StringTable.CachedStrings[1059] ?? StringTable.DecodeString(1059, 24389, 14);

		public static string CachedString1060() => StringTable.CachedStrings[1060] ?? StringTable.DecodeString(1060, 24403, 9);

		public static string CachedString1061() => StringTable.CachedStrings[1061] ?? StringTable.DecodeString(1061, 24412, 3);

		public static string CachedString1062() => StringTable.CachedStrings[1062] ?? StringTable.DecodeString(1062, 24415, 14);

		public static string CachedString1063() => StringTable.CachedStrings[1063] ?? StringTable.DecodeString(1063, 24429, 15);

		public static string CachedString1064() => StringTable.CachedStrings[1064] ?? StringTable.DecodeString(1064, 24444, 18);

		public static string CachedString1065() => StringTable.CachedStrings[1065] ?? StringTable.DecodeString(1065, 24462, 47);

		public static string CachedString1066() => StringTable.CachedStrings[1066] ?? StringTable.DecodeString(1066, 24509, 8);

		public static string CachedString1067() => StringTable.CachedStrings[1067] ?? StringTable.DecodeString(1067, 24517, 6);

		public static string CachedString1068() => StringTable.CachedStrings[1068] ?? StringTable.DecodeString(1068, 24523, 4);

		public static string CachedString1069() => StringTable.CachedStrings[1069] ?? StringTable.DecodeString(1069, 24527, 4);

		public static string CachedString1070() => StringTable.CachedStrings[1070] ?? StringTable.DecodeString(1070, 24531, 36);

		public static string CachedString1071() => StringTable.CachedStrings[1071] ?? StringTable.DecodeString(1071, 24567, 7);

		/// <summary>
		/// 24574 + 80 = 24654, the start of entry 1073.
		/// </summary>
		public static string CachedString1072() => StringTable.CachedStrings[1072] ?? StringTable.DecodeString(1072, 24574, 80);

		public static string CachedString1073() => StringTable.CachedStrings[1073] ?? StringTable.DecodeString(1073, 24654, 25);

		public static string CachedString1074() => StringTable.CachedStrings[1074] ?? StringTable.DecodeString(1074, 24679, 20);

		public static string CachedString1075() => StringTable.CachedStrings[1075] ?? StringTable.DecodeString(1075, 24699, 5);

		public static string CachedString1076() => StringTable.CachedStrings[1076] ?? StringTable.DecodeString(1076, 24704, 16);

		public static string CachedString1077() => StringTable.CachedStrings[1077] ?? StringTable.DecodeString(1077, 24720, 15);

		public static string CachedString1078() => StringTable.CachedStrings[1078] ?? StringTable.DecodeString(1078, 24735, 13);

		public static string CachedString1079() => StringTable.CachedStrings[1079] ?? StringTable.DecodeString(1079, 24748, 9);

		public static string CachedString1080() => StringTable.CachedStrings[1080] ?? StringTable.DecodeString(1080, 24757, 7);

		public static string CachedString1081() => StringTable.CachedStrings[1081] ?? StringTable.DecodeString(1081, 24764, 15);

		public static string CachedString1082() => StringTable.CachedStrings[1082] ?? StringTable.DecodeString(1082, 24779, 14);

		public static string CachedString1083() => StringTable.CachedStrings[1083] ?? StringTable.DecodeString(1083, 24793, 11);

		public static string CachedString1084() => StringTable.CachedStrings[1084] ?? StringTable.DecodeString(1084, 24804, 12);

		public static string CachedString1085() => StringTable.CachedStrings[1085] ?? StringTable.DecodeString(1085, 24816, 18);

		/// <summary>
		/// The last entry in this file. It ends at 24834 + 49 = 24883. CachedStrings needs at least
		/// 1087 slots for this accessor not to throw. Across this file, entries 749 to 1086 cover
		/// 338 slots and 24883 - 16543 = 8340 units of the store.
		/// </summary>
		public static string CachedString1086() => StringTable.CachedStrings[1086] ?? StringTable.DecodeString(1086, 24834, 49);
	}
}
