using UnityEngine;
using Xunit;

namespace Tests.Viewer
{
    // The crystal menu: a long press opens it where the finger is, a tap outside its buttons closes it.
    public class CrystalMenuTests
    {
        // Where the tests long-press: clear of the bottom GUI and of the ring's and the wall's pages.
        internal static readonly Vector2 Spot = new Vector2(1700, 880);
        static readonly Color Lit = new Color(0.635f, 0.635f, 0.635f, 0.494f), Dark = new Color(0, 0, 0, 0.494f);

        internal static SmartCrystalControl Crystal
        {
            get { return GameObject.Find("Initial_All").GetComponent<SmartCrystalControl>(); }
        }

        // A tap on the menu's button n, the menu first opened by a long press if it is not out.
        internal static void Press(int button)
        {
            if (!Crystal.IsLongPressCrystal)
                ViewerFixture.LongPress(Spot);
            ViewerFixture.Tap(ViewerFixture.On("Circle_Button_" + button + "_mesh", "SmartCrystal"));
        }

        // The texts on the four buttons and which one is lit.
        internal static void AssertButtons(Texture2D[] texts, int lit)
        {
            for (int i = 1; i <= 4; i++)
            {
                Assert.Same(texts[i - 1], GameObject.Find("TextPlane_" + i).renderer.material.mainTexture);
                Assert.Equal(i == lit ? Lit : Dark, GameObject.Find("Circle_Button_" + i + "_mesh").renderer.material.GetColor("_Color"));
            }
        }

        [Fact]
        public void LongPressOpensTheMenuAndATapOutsideClosesIt()
        {
            using (ViewerFixture viewer = new ViewerFixture())
            {
                viewer.Start("uid=" + viewer.AddEntry("deck", 3).BId);
                ViewerFixture.LongPress(Spot);

                Assert.True(Crystal.IsLongPressCrystal);
                Assert.False(CommonVariables.isSmartCrystalOn);
                Vector3 centre = GameObject.Find("SmartCrystal").camera.WorldToScreenPoint(GameObject.Find("GUI_Circle_Menu").transform.position);
                Assert.Equal(Spot.x, centre.x, 1);
                Assert.Equal(Spot.y, centre.y, 1);
                // Slides: the layouts' texts, the ring's button lit.
                AssertButtons(viewer.Initial.PPTTexture, 1);
                AnimationState opening = GameObject.Find("Circle_Mesh").animation["Circle_Menu_Start"];
                Assert.True(opening.enabled);
                Assert.Equal(1f, opening.speed);

                Host.RunFrames(40);
                ViewerFixture.Tap(new Vector2(200, 900));
                Assert.False(Crystal.IsLongPressCrystal);
                // The opening clip runs backwards to its start.
                Assert.True(opening.enabled);
                Assert.Equal(-1f, opening.speed);
                Host.RunFrames(40);
                Assert.False(opening.enabled);
                Assert.Equal(showStatus.rotatingRibbon, CommonVariables.PPTStatus);
                Assert.Empty(Host.Errors);
            }
        }
    }
}
