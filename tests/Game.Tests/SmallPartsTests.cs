/*
 * Starts single UI prefabs from the player inside a session at the title, or in the game for the
 * plane preview, and checks what each part does to its own components. It covers the toast's text,
 * colour, size and timed fade, the slider's animator triggers, the text frame's copy on enable,
 * and the preview's model, scale, layer, material colours and turning. Each test builds and
 * disposes its own Session and reaches the objects by path through Player.FindObject.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Small UI parts started on their prefabs from the player: toast, slider fade, text frame, plane model.</summary>
public class SmallPartsTests
{
    [Fact]
    public void AToastShowsItsTextInTheTypesColourFadesInAndOutAndGoes()
    {
        using (Session s = new Session().ToTitle())
        {
            s.Do("open SetToastBox");
            SetToastBox toast = Player.FindObject("SetToastBox").GetComponent<SetToastBox>();
            // Called directly, the toast looks its message up as MessageContent[15], and for type
            // 2 the frame takes a red of 0.7.
            toast.showToastBox(2, 15, 0.2f);
            Assert.Equal(s.Gl.MessageContent[15], toast.toastMessage.text);
            Assert.Equal(0.7f, toast.frameImage.color.r, 3);
            // The frame is 360 wide and 40 taller than the message text's preferred height.
            Assert.Equal(new Vector2(360, toast.toastMessage.preferredHeight + 40), toast.frameRect.sizeDelta);
            // The toast must first reach full alpha and then destroy itself, each within Until's
            // 20 second limit.
            s.Until(() => toast.cg.alpha == 1f);
            s.Until(() => Player.FindObject("SetToastBox") == null);

            s.Do("open SetToastBox");
            // Sent by name with a free text, the toast shows that text in a frame whose green is
            // 0.4.
            s.Do("send SetToastBox showToastBox Plane delivered");
            Assert.Equal("Plane delivered", Player.FindObject("SetToastBox/toastMessage").GetComponent<Text>().text);
            Assert.Equal(0.4f, Player.FindObject("SetToastBox/frameImage").GetComponent<Image>().color.g, 3);
            s.Do("send SetToastBox closeMessage");
            // The short run lets the destroy started by closeMessage take effect before the check.
            s.Player.Run(0.05);
            Assert.Null(Player.FindObject("SetToastBox"));
        }
    }

    [Fact]
    public void TheSliderFadesInOnPressAndOutOnRelease()
    {
        using (Session s = new Session().ToTitle())
        {
            s.Do("open SliderFade");
            s.Player.Run(0.1);
            s.Do("send SliderFade OnPointDown");
            s.Do("send SliderFade OnPointUp");
            // The animator keeps its triggers in order, so a press and a release give exactly
            // FadeIn then FadeOut.
            Assert.Equal(new[] { "FadeIn", "FadeOut" }, Player.FindObject("SliderFade").GetComponent<Animator>().Triggers);
        }
    }

    [Fact]
    public void TheTextFrameCopiesItsTextWhenEnabled()
    {
        using (Session s = new Session().ToTitle())
        {
            s.Do("open Text ResiezeTextFrame");
            GameObject frame = Player.FindObject("ResiezeTextFrame");
            // The text changes while the object is inactive, so only the enable can have copied it
            // into SetText.
            frame.SetActive(false);
            frame.GetComponent<Text>().text = "Seat map";
            frame.SetActive(true);
            Assert.Equal("Seat map", frame.GetComponent<ResiezeTextFrame>().SetText.text);
        }
    }

    [Fact]
    public void ThePreviewLoadsScalesColoursAndTurnsTheModelAndRemovesItOnClose()
    {
        using (Session s = new Session().ToTitle().LogInDev())
        {
            Material body = new Material { name = "body_1 (Instance)", color = Color.red };
            Material logo = new Material { name = "logo (Instance)", color = Color.red };
            Material seat = new Material { name = "seat (Instance)", color = Color.red };
            // The materials go on the prefab before the preview opens, and the test keeps their
            // references so it can read the colours the preview sets.
            Resources.Load<GameObject>("Airplane/Modelling/Model 13").GetComponent<Renderer>().materials = new[] { body, logo, seat };

            BuyPlaneTests.OpenBuyPlane(s);
            BuyPlaneTests.Preview(s, "13");
            Transform model = Player.FindObject("BuyPlane/framePlane3D").transform.Cast<Transform>().Single();
            Assert.Equal("Model 13(Clone)", model.name);
            Assert.Equal(70.5f / 34.5f, model.localScale.x, 4);
            Assert.Equal(5, model.gameObject.layer);
            // Only the body and the logo are recoloured, to white and to clear; the seat keeps its
            // red.
            Assert.Equal(new[] { Color.white, new Color(1f, 1f, 1f, 0f), Color.red }, new[] { body.color, logo.color, seat.color });
            s.Player.Run(0.3);
            // After 0.3 s of player time the model has turned about its vertical axis.
            Assert.True(model.localEulerAngles.y > 0f);

            s.Do("click BuyPlaneOverlayVC(Clone)/buttonClose");
            s.Player.Run(0.1);
            Assert.Empty(Player.FindObject("BuyPlane/framePlane3D").transform.Cast<Transform>());
        }
    }
}
