internal partial class FontMetrics
{
	/// <summary>
	/// Builds the complete width table for the font named below, entirely from the literal data in
	/// this method, so no metrics file or other outside resource is read and nothing here can fail
	/// on missing input. The method is static and keeps no state. Every call constructs a fresh
	/// FontMetrics together with one GlyphMetric per listed glyph, about two hundred small objects,
	/// and no caching happens in this method. Code that measures text repeatedly should keep the
	/// returned instance rather than call this again for each string or line. Because each call
	/// yields an independent object, changes a caller makes to one result's entries are not seen by
	/// another caller. The table is fixed: it covers exactly the glyph names listed, and adding a
	/// glyph means adding one more pair in the same shape, with a unique key, a matching Label and
	/// a width in the same thousandths-of-size unit as the rest.
	/// </summary>
	private static FontMetrics CreateZapfDingbats()
	{
		// The initializer runs in a fixed order: it sets name first, then calls entries.Add(key,
		// value) once for each pair below, in the order listed, and only then stores the finished
		// object in result. The entries block has no "new", so it fills the collection that
		// already exists on the new FontMetrics rather than replacing it. That collection must
		// already exist when the initializer runs, or the first Add throws NullReferenceException.
		// How a repeated key is handled is up to that collection's own Add method, so a new glyph
		// needs a key not already used in this list.
		FontMetrics result = new FontMetrics
		{
			name = "ZapfDingbats",
			entries =
			{
				{
					"space",
					new GlyphMetric
					{
						Label = "space",
						Count = 278
					}
				},
				{
					"a1",
					new GlyphMetric
					{
						Label = "a1",
						Count = 974
					}
				},
				{
					"a2",
					new GlyphMetric
					{
						Label = "a2",
						Count = 961
					}
				},
				{
					"a202",
					new GlyphMetric
					{
						Label = "a202",
						Count = 974
					}
				},
				{
					"a3",
					new GlyphMetric
					{
						Label = "a3",
						Count = 980
					}
				},
				{
					"a4",
					new GlyphMetric
					{
						Label = "a4",
						Count = 719
					}
				},
				{
					"a5",
					new GlyphMetric
					{
						Label = "a5",
						Count = 789
					}
				},
				{
					"a119",
					new GlyphMetric
					{
						Label = "a119",
						Count = 790
					}
				},
				{
					"a118",
					new GlyphMetric
					{
						Label = "a118",
						Count = 791
					}
				},
				{
					"a117",
					new GlyphMetric
					{
						Label = "a117",
						Count = 690
					}
				},
				{
					"a11",
					new GlyphMetric
					{
						Label = "a11",
						Count = 960
					}
				},
				{
					"a12",
					new GlyphMetric
					{
						Label = "a12",
						Count = 939
					}
				},
				{
					"a13",
					new GlyphMetric
					{
						Label = "a13",
						Count = 549
					}
				},
				{
					"a14",
					new GlyphMetric
					{
						Label = "a14",
						Count = 855
					}
				},
				{
					"a15",
					new GlyphMetric
					{
						Label = "a15",
						Count = 911
					}
				},
				{
					"a16",
					new GlyphMetric
					{
						Label = "a16",
						Count = 933
					}
				},
				{
					"a105",
					new GlyphMetric
					{
						Label = "a105",
						Count = 911
					}
				},
				{
					"a17",
					new GlyphMetric
					{
						Label = "a17",
						Count = 945
					}
				},
				{
					"a18",
					new GlyphMetric
					{
						Label = "a18",
						Count = 974
					}
				},
				{
					"a19",
					new GlyphMetric
					{
						Label = "a19",
						Count = 755
					}
				},
				{
					"a20",
					new GlyphMetric
					{
						Label = "a20",
						Count = 846
					}
				},
				{
					"a21",
					new GlyphMetric
					{
						Label = "a21",
						Count = 762
					}
				},
				{
					"a22",
					new GlyphMetric
					{
						Label = "a22",
						Count = 761
					}
				},
				{
					"a23",
					new GlyphMetric
					{
						Label = "a23",
						Count = 571
					}
				},
				{
					"a24",
					new GlyphMetric
					{
						Label = "a24",
						Count = 677
					}
				},
				{
					"a25",
					new GlyphMetric
					{
						Label = "a25",
						Count = 763
					}
				},
				{
					"a26",
					new GlyphMetric
					{
						Label = "a26",
						Count = 760
					}
				},
				{
					"a27",
					new GlyphMetric
					{
						Label = "a27",
						Count = 759
					}
				},
				{
					"a28",
					new GlyphMetric
					{
						Label = "a28",
						Count = 754
					}
				},
				{
					"a6",
					new GlyphMetric
					{
						Label = "a6",
						Count = 494
					}
				},
				{
					"a7",
					new GlyphMetric
					{
						Label = "a7",
						Count = 552
					}
				},
				{
					"a8",
					new GlyphMetric
					{
						Label = "a8",
						Count = 537
					}
				},
				{
					"a9",
					new GlyphMetric
					{
						Label = "a9",
						Count = 577
					}
				},
				{
					"a10",
					new GlyphMetric
					{
						Label = "a10",
						Count = 692
					}
				},
				{
					"a29",
					new GlyphMetric
					{
						Label = "a29",
						Count = 786
					}
				},
				{
					"a30",
					new GlyphMetric
					{
						Label = "a30",
						Count = 788
					}
				},
				{
					"a31",
					new GlyphMetric
					{
						Label = "a31",
						Count = 788
					}
				},
				{
					"a32",
					new GlyphMetric
					{
						Label = "a32",
						Count = 790
					}
				},
				{
					"a33",
					new GlyphMetric
					{
						Label = "a33",
						Count = 793
					}
				},
				{
					"a34",
					new GlyphMetric
					{
						Label = "a34",
						Count = 794
					}
				},
				{
					"a35",
					new GlyphMetric
					{
						Label = "a35",
						Count = 816
					}
				},
				{
					"a36",
					new GlyphMetric
					{
						Label = "a36",
						Count = 823
					}
				},
				{
					"a37",
					new GlyphMetric
					{
						Label = "a37",
						Count = 789
					}
				},
				{
					"a38",
					new GlyphMetric
					{
						Label = "a38",
						Count = 841
					}
				},
				{
					"a39",
					new GlyphMetric
					{
						Label = "a39",
						Count = 823
					}
				},
				{
					"a40",
					new GlyphMetric
					{
						Label = "a40",
						Count = 833
					}
				},
				{
					"a41",
					new GlyphMetric
					{
						Label = "a41",
						Count = 816
					}
				},
				{
					"a42",
					new GlyphMetric
					{
						Label = "a42",
						Count = 831
					}
				},
				{
					"a43",
					new GlyphMetric
					{
						Label = "a43",
						Count = 923
					}
				},
				{
					"a44",
					new GlyphMetric
					{
						Label = "a44",
						Count = 744
					}
				},
				{
					"a45",
					new GlyphMetric
					{
						Label = "a45",
						Count = 723
					}
				},
				{
					"a46",
					new GlyphMetric
					{
						Label = "a46",
						Count = 749
					}
				},
				{
					"a47",
					new GlyphMetric
					{
						Label = "a47",
						Count = 790
					}
				},
				{
					"a48",
					new GlyphMetric
					{
						Label = "a48",
						Count = 792
					}
				},
				{
					"a49",
					new GlyphMetric
					{
						Label = "a49",
						Count = 695
					}
				},
				{
					"a50",
					new GlyphMetric
					{
						Label = "a50",
						Count = 776
					}
				},
				{
					"a51",
					new GlyphMetric
					{
						Label = "a51",
						Count = 768
					}
				},
				{
					"a52",
					new GlyphMetric
					{
						Label = "a52",
						Count = 792
					}
				},
				{
					"a53",
					new GlyphMetric
					{
						Label = "a53",
						Count = 759
					}
				},
				{
					"a54",
					new GlyphMetric
					{
						Label = "a54",
						Count = 707
					}
				},
				{
					"a55",
					new GlyphMetric
					{
						Label = "a55",
						Count = 708
					}
				},
				{
					"a56",
					new GlyphMetric
					{
						Label = "a56",
						Count = 682
					}
				},
				{
					"a57",
					new GlyphMetric
					{
						Label = "a57",
						Count = 701
					}
				},
				{
					"a58",
					new GlyphMetric
					{
						Label = "a58",
						Count = 826
					}
				},
				{
					"a59",
					new GlyphMetric
					{
						Label = "a59",
						Count = 815
					}
				},
				{
					"a60",
					new GlyphMetric
					{
						Label = "a60",
						Count = 789
					}
				},
				{
					"a61",
					new GlyphMetric
					{
						Label = "a61",
						Count = 789
					}
				},
				{
					"a62",
					new GlyphMetric
					{
						Label = "a62",
						Count = 707
					}
				},
				{
					"a63",
					new GlyphMetric
					{
						Label = "a63",
						Count = 687
					}
				},
				{
					"a64",
					new GlyphMetric
					{
						Label = "a64",
						Count = 696
					}
				},
				{
					"a65",
					new GlyphMetric
					{
						Label = "a65",
						Count = 689
					}
				},
				{
					"a66",
					new GlyphMetric
					{
						Label = "a66",
						Count = 786
					}
				},
				{
					"a67",
					new GlyphMetric
					{
						Label = "a67",
						Count = 787
					}
				},
				{
					"a68",
					new GlyphMetric
					{
						Label = "a68",
						Count = 713
					}
				},
				{
					"a69",
					new GlyphMetric
					{
						Label = "a69",
						Count = 791
					}
				},
				{
					"a70",
					new GlyphMetric
					{
						Label = "a70",
						Count = 785
					}
				},
				{
					"a71",
					new GlyphMetric
					{
						Label = "a71",
						Count = 791
					}
				},
				{
					"a72",
					new GlyphMetric
					{
						Label = "a72",
						Count = 873
					}
				},
				{
					"a73",
					new GlyphMetric
					{
						Label = "a73",
						Count = 761
					}
				},
				{
					"a74",
					new GlyphMetric
					{
						Label = "a74",
						Count = 762
					}
				},
				{
					"a203",
					new GlyphMetric
					{
						Label = "a203",
						Count = 762
					}
				},
				{
					"a75",
					new GlyphMetric
					{
						Label = "a75",
						Count = 759
					}
				},
				{
					"a204",
					new GlyphMetric
					{
						Label = "a204",
						Count = 759
					}
				},
				{
					"a76",
					new GlyphMetric
					{
						Label = "a76",
						Count = 892
					}
				},
				{
					"a77",
					new GlyphMetric
					{
						Label = "a77",
						Count = 892
					}
				},
				{
					"a78",
					new GlyphMetric
					{
						Label = "a78",
						Count = 788
					}
				},
				{
					"a79",
					new GlyphMetric
					{
						Label = "a79",
						Count = 784
					}
				},
				{
					"a81",
					new GlyphMetric
					{
						Label = "a81",
						Count = 438
					}
				},
				{
					"a82",
					new GlyphMetric
					{
						Label = "a82",
						Count = 138
					}
				},
				{
					"a83",
					new GlyphMetric
					{
						Label = "a83",
						Count = 277
					}
				},
				{
					"a84",
					new GlyphMetric
					{
						Label = "a84",
						Count = 415
					}
				},
				{
					"a97",
					new GlyphMetric
					{
						Label = "a97",
						Count = 392
					}
				},
				{
					"a98",
					new GlyphMetric
					{
						Label = "a98",
						Count = 392
					}
				},
				{
					"a99",
					new GlyphMetric
					{
						Label = "a99",
						Count = 668
					}
				},
				{
					"a100",
					new GlyphMetric
					{
						Label = "a100",
						Count = 668
					}
				},
				{
					"a89",
					new GlyphMetric
					{
						Label = "a89",
						Count = 390
					}
				},
				{
					"a90",
					new GlyphMetric
					{
						Label = "a90",
						Count = 390
					}
				},
				{
					"a93",
					new GlyphMetric
					{
						Label = "a93",
						Count = 317
					}
				},
				{
					"a94",
					new GlyphMetric
					{
						Label = "a94",
						Count = 317
					}
				},
				{
					"a91",
					new GlyphMetric
					{
						Label = "a91",
						Count = 276
					}
				},
				{
					"a92",
					new GlyphMetric
					{
						Label = "a92",
						Count = 276
					}
				},
				{
					"a205",
					new GlyphMetric
					{
						Label = "a205",
						Count = 509
					}
				},
				{
					"a85",
					new GlyphMetric
					{
						Label = "a85",
						Count = 509
					}
				},
				{
					"a206",
					new GlyphMetric
					{
						Label = "a206",
						Count = 410
					}
				},
				{
					"a86",
					new GlyphMetric
					{
						Label = "a86",
						Count = 410
					}
				},
				{
					"a87",
					new GlyphMetric
					{
						Label = "a87",
						Count = 234
					}
				},
				{
					"a88",
					new GlyphMetric
					{
						Label = "a88",
						Count = 234
					}
				},
				{
					"a95",
					new GlyphMetric
					{
						Label = "a95",
						Count = 334
					}
				},
				{
					"a96",
					new GlyphMetric
					{
						Label = "a96",
						Count = 334
					}
				},
				{
					"a101",
					new GlyphMetric
					{
						Label = "a101",
						Count = 732
					}
				},
				{
					"a102",
					new GlyphMetric
					{
						Label = "a102",
						Count = 544
					}
				},
				{
					"a103",
					new GlyphMetric
					{
						Label = "a103",
						Count = 544
					}
				},
				{
					"a104",
					new GlyphMetric
					{
						Label = "a104",
						Count = 910
					}
				},
				{
					"a106",
					new GlyphMetric
					{
						Label = "a106",
						Count = 667
					}
				},
				{
					"a107",
					new GlyphMetric
					{
						Label = "a107",
						Count = 760
					}
				},
				{
					"a108",
					new GlyphMetric
					{
						Label = "a108",
						Count = 760
					}
				},
				{
					"a112",
					new GlyphMetric
					{
						Label = "a112",
						Count = 776
					}
				},
				{
					"a111",
					new GlyphMetric
					{
						Label = "a111",
						Count = 595
					}
				},
				{
					"a110",
					new GlyphMetric
					{
						Label = "a110",
						Count = 694
					}
				},
				{
					"a109",
					new GlyphMetric
					{
						Label = "a109",
						Count = 626
					}
				},
				{
					"a120",
					new GlyphMetric
					{
						Label = "a120",
						Count = 788
					}
				},
				{
					"a121",
					new GlyphMetric
					{
						Label = "a121",
						Count = 788
					}
				},
				{
					"a122",
					new GlyphMetric
					{
						Label = "a122",
						Count = 788
					}
				},
				{
					"a123",
					new GlyphMetric
					{
						Label = "a123",
						Count = 788
					}
				},
				{
					"a124",
					new GlyphMetric
					{
						Label = "a124",
						Count = 788
					}
				},
				{
					"a125",
					new GlyphMetric
					{
						Label = "a125",
						Count = 788
					}
				},
				{
					"a126",
					new GlyphMetric
					{
						Label = "a126",
						Count = 788
					}
				},
				{
					"a127",
					new GlyphMetric
					{
						Label = "a127",
						Count = 788
					}
				},
				{
					"a128",
					new GlyphMetric
					{
						Label = "a128",
						Count = 788
					}
				},
				{
					"a129",
					new GlyphMetric
					{
						Label = "a129",
						Count = 788
					}
				},
				{
					"a130",
					new GlyphMetric
					{
						Label = "a130",
						Count = 788
					}
				},
				{
					"a131",
					new GlyphMetric
					{
						Label = "a131",
						Count = 788
					}
				},
				{
					"a132",
					new GlyphMetric
					{
						Label = "a132",
						Count = 788
					}
				},
				{
					"a133",
					new GlyphMetric
					{
						Label = "a133",
						Count = 788
					}
				},
				{
					"a134",
					new GlyphMetric
					{
						Label = "a134",
						Count = 788
					}
				},
				{
					"a135",
					new GlyphMetric
					{
						Label = "a135",
						Count = 788
					}
				},
				{
					"a136",
					new GlyphMetric
					{
						Label = "a136",
						Count = 788
					}
				},
				{
					"a137",
					new GlyphMetric
					{
						Label = "a137",
						Count = 788
					}
				},
				{
					"a138",
					new GlyphMetric
					{
						Label = "a138",
						Count = 788
					}
				},
				{
					"a139",
					new GlyphMetric
					{
						Label = "a139",
						Count = 788
					}
				},
				{
					"a140",
					new GlyphMetric
					{
						Label = "a140",
						Count = 788
					}
				},
				{
					"a141",
					new GlyphMetric
					{
						Label = "a141",
						Count = 788
					}
				},
				{
					"a142",
					new GlyphMetric
					{
						Label = "a142",
						Count = 788
					}
				},
				{
					"a143",
					new GlyphMetric
					{
						Label = "a143",
						Count = 788
					}
				},
				{
					"a144",
					new GlyphMetric
					{
						Label = "a144",
						Count = 788
					}
				},
				{
					"a145",
					new GlyphMetric
					{
						Label = "a145",
						Count = 788
					}
				},
				{
					"a146",
					new GlyphMetric
					{
						Label = "a146",
						Count = 788
					}
				},
				{
					"a147",
					new GlyphMetric
					{
						Label = "a147",
						Count = 788
					}
				},
				{
					"a148",
					new GlyphMetric
					{
						Label = "a148",
						Count = 788
					}
				},
				{
					"a149",
					new GlyphMetric
					{
						Label = "a149",
						Count = 788
					}
				},
				{
					"a150",
					new GlyphMetric
					{
						Label = "a150",
						Count = 788
					}
				},
				{
					"a151",
					new GlyphMetric
					{
						Label = "a151",
						Count = 788
					}
				},
				{
					"a152",
					new GlyphMetric
					{
						Label = "a152",
						Count = 788
					}
				},
				{
					"a153",
					new GlyphMetric
					{
						Label = "a153",
						Count = 788
					}
				},
				{
					"a154",
					new GlyphMetric
					{
						Label = "a154",
						Count = 788
					}
				},
				{
					"a155",
					new GlyphMetric
					{
						Label = "a155",
						Count = 788
					}
				},
				{
					"a156",
					new GlyphMetric
					{
						Label = "a156",
						Count = 788
					}
				},
				{
					"a157",
					new GlyphMetric
					{
						Label = "a157",
						Count = 788
					}
				},
				{
					"a158",
					new GlyphMetric
					{
						Label = "a158",
						Count = 788
					}
				},
				{
					"a159",
					new GlyphMetric
					{
						Label = "a159",
						Count = 788
					}
				},
				{
					"a160",
					new GlyphMetric
					{
						Label = "a160",
						Count = 894
					}
				},
				{
					"a161",
					new GlyphMetric
					{
						Label = "a161",
						Count = 838
					}
				},
				{
					"a163",
					new GlyphMetric
					{
						Label = "a163",
						Count = 1016
					}
				},
				{
					"a164",
					new GlyphMetric
					{
						Label = "a164",
						Count = 458
					}
				},
				{
					"a196",
					new GlyphMetric
					{
						Label = "a196",
						Count = 748
					}
				},
				{
					"a165",
					new GlyphMetric
					{
						Label = "a165",
						Count = 924
					}
				},
				{
					"a192",
					new GlyphMetric
					{
						Label = "a192",
						Count = 748
					}
				},
				{
					"a166",
					new GlyphMetric
					{
						Label = "a166",
						Count = 918
					}
				},
				{
					"a167",
					new GlyphMetric
					{
						Label = "a167",
						Count = 927
					}
				},
				{
					"a168",
					new GlyphMetric
					{
						Label = "a168",
						Count = 928
					}
				},
				{
					"a169",
					new GlyphMetric
					{
						Label = "a169",
						Count = 928
					}
				},
				{
					"a170",
					new GlyphMetric
					{
						Label = "a170",
						Count = 834
					}
				},
				{
					"a171",
					new GlyphMetric
					{
						Label = "a171",
						Count = 873
					}
				},
				{
					"a172",
					new GlyphMetric
					{
						Label = "a172",
						Count = 828
					}
				},
				{
					"a173",
					new GlyphMetric
					{
						Label = "a173",
						Count = 924
					}
				},
				{
					"a162",
					new GlyphMetric
					{
						Label = "a162",
						Count = 924
					}
				},
				{
					"a174",
					new GlyphMetric
					{
						Label = "a174",
						Count = 917
					}
				},
				{
					"a175",
					new GlyphMetric
					{
						Label = "a175",
						Count = 930
					}
				},
				{
					"a176",
					new GlyphMetric
					{
						Label = "a176",
						Count = 931
					}
				},
				{
					"a177",
					new GlyphMetric
					{
						Label = "a177",
						Count = 463
					}
				},
				{
					"a178",
					new GlyphMetric
					{
						Label = "a178",
						Count = 883
					}
				},
				{
					"a179",
					new GlyphMetric
					{
						Label = "a179",
						Count = 836
					}
				},
				{
					"a193",
					new GlyphMetric
					{
						Label = "a193",
						Count = 836
					}
				},
				{
					"a180",
					new GlyphMetric
					{
						Label = "a180",
						Count = 867
					}
				},
				{
					"a199",
					new GlyphMetric
					{
						Label = "a199",
						Count = 867
					}
				},
				{
					"a181",
					new GlyphMetric
					{
						Label = "a181",
						Count = 696
					}
				},
				{
					"a200",
					new GlyphMetric
					{
						Label = "a200",
						Count = 696
					}
				},
				{
					"a182",
					new GlyphMetric
					{
						Label = "a182",
						Count = 874
					}
				},
				{
					"a201",
					new GlyphMetric
					{
						Label = "a201",
						Count = 874
					}
				},
				{
					"a183",
					new GlyphMetric
					{
						Label = "a183",
						Count = 760
					}
				},
				{
					"a184",
					new GlyphMetric
					{
						Label = "a184",
						Count = 946
					}
				},
				{
					"a197",
					new GlyphMetric
					{
						Label = "a197",
						Count = 771
					}
				},
				{
					"a185",
					new GlyphMetric
					{
						Label = "a185",
						Count = 865
					}
				},
				{
					"a194",
					new GlyphMetric
					{
						Label = "a194",
						Count = 771
					}
				},
				{
					"a198",
					new GlyphMetric
					{
						Label = "a198",
						Count = 888
					}
				},
				{
					"a186",
					new GlyphMetric
					{
						Label = "a186",
						Count = 967
					}
				},
				{
					"a195",
					new GlyphMetric
					{
						Label = "a195",
						Count = 888
					}
				},
				{
					"a187",
					new GlyphMetric
					{
						Label = "a187",
						Count = 831
					}
				},
				{
					"a188",
					new GlyphMetric
					{
						Label = "a188",
						Count = 873
					}
				},
				{
					"a189",
					new GlyphMetric
					{
						Label = "a189",
						Count = 927
					}
				},
				{
					"a190",
					new GlyphMetric
					{
						Label = "a190",
						Count = 970
					}
				},
				{
					"a191",
					new GlyphMetric
					{
						Label = "a191",
						Count = 918
					}
				}
			}
		};

		// The returned object is never null and always carries every entry listed above, because
		// the initializer either completes in full or throws before reaching this line. No
		// partially filled table can be returned. The caller receives its own instance and may
		// keep or alter it without affecting later calls.
		return result;
	}
}
