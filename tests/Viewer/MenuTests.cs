using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Tests.Viewer
{
    // The presentation menu the viewer shows when started with no command line, used through MouseGestures.
    public class MenuTests
    {
        [Fact]
        public void MenuListsTheEntriesMovesClosesAndLoadsTheOneTapped()
        {
            using (ViewerFixture viewer = new ViewerFixture())
            {
                ViewerFixture.Entry first = viewer.AddEntry("first", 12);
                ViewerFixture.Entry second = viewer.AddEntry("second", 13);
                viewer.Start();

                // Two entries and the model entry: three bars, each 0.062 below the one before, each with its title.
                Assert.Equal(new[] { "first", "second" }, GetDataJson.dirTitleString);
                Assert.Equal(3, CommonVariables.currentMenuItems);
                Assert.Null(GameObject.Find("Bar4"));
                List<Texture> titles = new List<Texture>();
                for (int i = 1; i <= 3; i++)
                {
                    Assert.Equal(0.9844 - (i - 1) * 0.062, GameObject.Find("Select_PPT_bar" + i).transform.position.y, 4);
                    Texture title = GameObject.Find("Select_PPT_Title" + i).renderer.material.mainTexture;
                    Assert.Equal(1684, title.width);
                    Assert.DoesNotContain(title, titles);
                    titles.Add(title);
                }

                // Dragged up, the list goes as far as the last bar in the first one's place; dragged down, back to rest.
                Transform list = GameObject.Find("Select_PPT_Bar").transform;
                Vector2 behind = ViewerFixture.On("Select_PPT_Plane_reference", "bottom ui Camera");
                ViewerFixture.Drag(behind, behind + new Vector2(0, 60), 3);
                Host.RunFrames(60);
                Assert.Equal(0.1344 + 2 * 0.062, list.position.y, 4);
                ViewerFixture.Drag(behind, behind - new Vector2(0, 60), 3);
                Host.RunFrames(60);
                Assert.Equal(0.1344, list.position.y, 4);

                // A tap on nothing closes it; its bars go once it has slid shut.
                ViewerFixture.Tap(new Vector2(10, 1070));
                Assert.False(viewer.Gui.IsOut);
                Host.RunFrames(30);
                Assert.Null(GameObject.Find("Bar1"));
                Assert.All(titles, title => Assert.False(title));

                // The select button opens it again; a tap on the second bar loads that entry (from the empty state
                // through EmptyToPPTState's tweens, then the reload) and closes the menu.
                ViewerFixture.Tap(ViewerFixture.On("Select_Button", "bottom ui Camera"));
                Assert.True(viewer.Gui.IsOut);
                ViewerFixture.Tap(ViewerFixture.On("Select_PPT_bar2", "bottom ui Camera"));
                Assert.True(Host.RunUntil(() => CommonVariables.picNumber == 13, 150));
                Assert.Equal(second.BId, CommonVariables.playingBid);
                Assert.Equal(showStatus.rotatingRibbon, CommonVariables.PPTStatus);
                Assert.False(viewer.Gui.IsOut);
                Host.RunFrames(30);
                Assert.Null(GameObject.Find("Bar1"));

                // With a presentation shown, a tap on another bar takes that one down and loads the one tapped.
                ViewerFixture.Tap(ViewerFixture.On("Select_Button", "bottom ui Camera"));
                ViewerFixture.Tap(ViewerFixture.On("Select_PPT_bar1", "bottom ui Camera"));
                Assert.True(Host.RunUntil(() => CommonVariables.playingBid == first.BId, 10));
                Assert.Equal(12, CommonVariables.picNumber);
                // The old ring's four plane sets went with it: one of each is left.
                Assert.Equal(4, viewer.PlaneAssy.transform.childCount);
                Assert.Empty(Host.Errors);
            }
        }
    }
}
