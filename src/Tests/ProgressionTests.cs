/*
 * NUnit runs that play levels 1 to 28 through to a result screen, all in the ProgressionTests
 * category. Levels 1 to 9 have a Demo and a Full test that share one method taking the demo flag.
 * From level 10 on there is only a Full test, loaded through TestWithSaveFull. The early methods
 * build the layout or program through chained fn calls, start playback, speed it up and block
 * until the level selection or histogram screen appears.
 */
using NUnit.Framework;

namespace GameCore.Tests
{
	[TestFixture]
	[Category("ProgressionTests")]
	public class ProgressionTests : Misc.NNTest
	{
		#region Level01

		/// <summary>
		/// Both tests call the same method, so a change to the steps applies to demo and full mode
		/// alike.
		/// </summary>
		[Test] public void TestLevel01Demo() => TestLevel01SlicedAvocado(demo: true);
		[Test] public void TestLevel01Full() => TestLevel01SlicedAvocado(demo: false);

		void TestLevel01SlicedAvocado(bool demo)
		{
			// Level 1 needs no input: the level is only played back until level selection appears.
			DemoOrFullLevel(1, demo, null, skipMessage: true);
			fn.Playback().Faster().WaitForLevelSelection();
		}
		#endregion
		#region Level02

		[Test] public void TestLevel02Demo() => TestLevel02Avocado(demo: true);
		[Test] public void TestLevel02Full() => TestLevel02Avocado(demo: false);

		void TestLevel02Avocado(bool demo)
		{
			DemoOrFullLevel(2, demo, null, skipMessage: true);
			// The string is the instruction sequence. The second argument is 0 here and 1 in level
			// 3.
			fn.ProgramBot("LLRRRRRRLLLL", 0)
				.Playback().Faster().WaitForLevelSelection()
				;
		}
		#endregion
		#region Level03

		[Test] public void TestLevel03Demo() => TestLevel03SlicedAvocadoAndCutFish(demo: true);
		[Test] public void TestLevel03Full() => TestLevel03SlicedAvocadoAndCutFish(demo: false);

		void TestLevel03SlicedAvocadoAndCutFish(bool demo)
		{
			DemoOrFullLevel(3, demo, null, skipMessage: true);
			fn.ProgramBot("LLLDDDRRRRE", 1)
				.Playback().Faster().WaitForLevelSelection()
				;
		}
		#endregion
		#region Level04

		[Test] public void TestLevel04Demo() => TestLevel04BoiledRiceAndPeeledShrimp(demo: true);
		[Test] public void TestLevel04Full() => TestLevel04BoiledRiceAndPeeledShrimp(demo: false);

		void TestLevel04BoiledRiceAndPeeledShrimp(bool demo)
		{
			DemoOrFullLevel(4, demo, null, skipMessage: true);
			// Level 4 is programmed during playback. It waits for tutorial objective 2, stops and
			// programs bot 0 with five steps right. It then resumes until objective 8 and programs
			// bot 1 the same way, with two extra Right moves and a Cancel. The order matters
			// because each stop waits on an objective.
			fn
			.Playback().Faster()
			.WaitForTutorialObjective(2)
			.Stop().StartProgramBot(0).StepRight(5).WaitInstruction()
			.Playback().WaitForTutorialObjective(8)
			.Stop().StartProgramBot(1).StepRight(5).Right(2).Cancel()
			.Playback().WaitForLevelSelection()
			;
		}
		#endregion
		#region Level05

		[Test] public void TestLevel05Demo() => TestLevel05PeeledShrimp(demo: true);
		[Test] public void TestLevel05Full() => TestLevel05PeeledShrimp(demo: false);

		void TestLevel05PeeledShrimp(bool demo)
		{
			DemoOrFullLevel(5, demo, null, skipMessage: true);
			// Each CursorAt followed by SelectMenuItem(column, row) sets one cell. Cell (0, -2)
			// gets two selections, row 0 and then row 1, before ProgramBot runs.
			fn
			.CursorAt(-2, -2)
			.SelectMenuItem(0, 1)
			.CursorAt(0, -3)
			.SelectMenuItem(0, 2)
			.CursorAt(2, -2)
			.SelectMenuItem(0, 3)
			.CursorAt(0, -2)
			.SelectMenuItem(0, 0)
			.SelectMenuItem(0, 1)
			.ProgramBot("LLRRRDDDDDRRRE", 0)
			.Playback().Faster().WaitForLevelSelection()
			;
		}
		#endregion
		#region Level06

		[Test] public void TestLevel06Demo() => TestLevel06MapleBeans(demo: true);
		[Test] public void TestLevel06Full() => TestLevel06MapleBeans(demo: false);

		void TestLevel06MapleBeans(bool demo)
		{
			DemoOrFullLevel(6, demo, null, skipMessage: true);
			// The level's objects are cleared before the five placements. This level waits for the
			// histogram screen rather than level selection.
			fn.RemoveAllObjects();
			fn
			.CursorAt(-5, -3).SelectMenuItem(0, 1)
			.CursorAt(-4, -2).SelectMenuItem(0, 2)
			.CursorAt(-3, -3).SelectMenuItem(1, 1)
			.CursorAt(-4, -4).SelectMenuItem(0, 3)
			.CursorAt(-4, -3).SelectMenuItem(0, 0)
			.ProgramBot("LLUURRUUWWWUDDDE", 0)
			.Playback().Faster().WaitForHistogramScreen()
			;
		}
		#endregion
		#region Level07

		[Test] public void TestLevel07Demo() => TestLevel07Nigiri(demo: true);
		[Test] public void TestLevel07Full() => TestLevel07Nigiri(demo: false);

		void TestLevel07Nigiri(bool demo)
		{
			DemoOrFullLevel(7, demo, null, skipMessage: true);
			// After clearing, the menu rows are redefined so that PlaceGrid can be given item
			// names. Faster receives 4 here, where earlier levels call it without an argument.
			fn.RemoveAllObjects()
				.DefineMenuRow("bot")
				.DefineMenuRow("fish", "rice")
				.DefineMenuRow("roll", "cut", "boil")
				.DefineMenuRow("nigiri");
			fn
			.PlaceGrid(1, 1, 4, "", "fish", "rice", "", "cut", "bot", "", "boil", "", "nigiri", "roll")
			.ProgramBot("ULLLRRRDDUUURRWRDDDDLLDDE", 0)
			.Playback().Faster(4).WaitForHistogramScreen()
			;
		}
		#endregion
		#region Level08

		[Test] public void TestLevel08Demo() => TestLevel08(demo: true);
		[Test] public void TestLevel08Full() => TestLevel08(demo: false);

		public void TestLevel08(bool demo)
		{
			// The saved layout holds one record per CRLF-separated line, each starting with an
			// object kind and its coordinates. The same string serves both the demo and the full
			// run.
			TestWithSave(8, demo, "Producer,-3,0,Flour\r\nProducer,-2,0,Water\r\nStationRoll,-1,0,Up,\r\nStationBake,0,0,Up,\r\nProducer,1,0,Egg\r\nProducer,2,0,Mushroom\r\nStationCut,3,0,Up,\r\nProducer,4,0,Milk\r\nBotRegular,-3,-1,Up,f595dc56-c36f-4efa-8414-6e5a6256a791,NotLinked,0, G R M M L G L M R G R M L G G G G R M L G R M L G L M R G R M M L G R M L G G L M M M R G R M M M M L G L M M M M R G W W G R R GgRgMgMgMgR,\r\nConsumer,0,-2,Quiche\r\n");
		}
		#endregion
		#region Level09

		[Test] public void TestLevel09Demo() => TestLevel09(demo: true);
		[Test] public void TestLevel09Full() => TestLevel09(demo: false);

		public void TestLevel09(bool demo)
		{
			// The same saved layout string appears in the end-of-demo message test, so both need
			// the same edit.
			TestWithSave(9, demo, "Producer,-4,-1,Chicken\r\nStationCut,-3,-1,Up,\r\nStationBowl,-2,-1,Up,\r\nStationJuice,-1,-1,Up,\r\nProducer,0,-1,Lemon\r\nProducer,1,-1,Oil\r\nProducer,2,-1,Paprika_periperi\r\nStationGrill,-1,-3,Up,\r\nConsumer,0,-3,PeriPeriChicken\r\nBotRegular,-4,-2,Up,a89a3398-62e8-41b3-8e7f-dbf293b9ba7c,NotLinked,0, G R M L G G R M L G R M M L G L M R G G G L M R G R M M M M L G L M M M M R G R M M M L G L M M M R G W W G R M R G G L M R GgRgMgMgMgMgR,\r\n");
		}
		#endregion
		#region Level10

		[Test]
		public void TestLevel10Full()
		{
			// There is no demo variant from here on; TestWithSaveFull takes only the level number.
			TestWithSaveFull(10);
		}
		#endregion
		#region Level11

		[Test]
		public void TestLevel11Full()
		{
			TestWithSaveFull(11);
		}
		#endregion
		#region Level12

		[Test]
		public void TestLevel12Full()
		{
			TestWithSaveFull(12);
		}
		#endregion
		#region Level13

		[Test]
		public void TestLevel13Full()
		{
			TestWithSaveFull(13);
		}
		#endregion
		#region Level14

		[Test]
		public void TestLevel14Full()
		{
			TestWithSaveFull(14);
		}
		#endregion
		#region Level15

		[Test]
		public void TestLevel15Full()
		{
			TestWithSaveFull(15);
		}
		#endregion
		#region Level16

		[Test]
		public void TestLevel16Full()
		{
			TestWithSaveFull(16);
		}
		#endregion
		#region Level17

		[Test]
		public void TestLevel17Full()
		{
			TestWithSaveFull(17);
		}
		#endregion
		#region Level18

		[Test]
		public void TestLevel18Full()
		{
			TestWithSaveFull(18);
		}
		#endregion
		#region Level19

		[Test]
		public void TestLevel19Full()
		{
			TestWithSaveFull(19);
		}
		#endregion
		#region Level20

		[Test]
		public void TestLevel20Full()
		{
			TestWithSaveFull(20);
		}
		#endregion
		#region Level21

		[Test]
		[Ignore("Railbot changes")]
		public void TestLevel21Full()
		{
			TestWithSaveFull(21);
		}
		#endregion
		#region Level22

		[Test]
		[Ignore("Railbot changes")]
		public void TestLevel22Full()
		{
			TestWithSaveFull(22);
		}
		#endregion
		#region Level23

		[Test]
		public void TestLevel23Full()
		{
			TestWithSaveFull(23);
		}
		#endregion
		#region Level24

		[Test]
		[Ignore("Railbot changes")]
		public void TestLevel24Full()
		{
			TestWithSaveFull(24);
		}
		#endregion
		#region Level25

		[Test]
		public void TestLevel25Full()
		{
			TestWithSaveFull(25);
		}
		#endregion
		#region Level26

		[Test]
		[Ignore("Railbot changes")]
		public void TestLevel26Full()
		{
			TestWithSaveFull(26);
		}
		#endregion
		#region Level27

		[Test]
		public void TestLevel27Full()
		{
			TestWithSaveFull(27);
		}
		#endregion
		#region Level28

		/// <summary>
		/// Ignore keeps NUnit from running this test, and the WIP category lets test runs filter it
		/// separately.
		/// </summary>
		[Test]
		[Ignore("Railbot changes")]
		[Category("WIP")]
		public void TestLevel28Full()
		{
			TestWithSaveFull(28);
		}
		#endregion
	}
}
