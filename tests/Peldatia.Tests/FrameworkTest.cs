using System.Collections;
using System.Linq;
using System.Reflection;
using DG.Tweening;
using Peldatia.FirmWare;
using Peldatia.Framework;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Peldatia.Tests
{
    /// <summary>The framework's own behaviours on the engine stand-in's frame loop.</summary>
    public class FrameworkTest
    {
        [Fact]
        public void MonoAdaptorRunsUpdateAndCoroutines()
        {
            var adaptor = new GameObject("adaptor").AddComponent<MonoAdaptor>();
            int updates = 0, steps = 0;
            adaptor.update += _ => updates++;
            adaptor.StartCoroutine(Count());
            IEnumerator Count()
            {
                steps++;
                yield return new WaitForSeconds(0.1f);
                steps++;
            }
            EngineLoop.RunFrames(5);
            Assert.Equal(5, updates);
            Assert.Equal(2, steps);
            Object.Destroy(adaptor.gameObject);
        }

        [Fact]
        public void EventAdaptorHearsATouch()
        {
            var canvas = new GameObject("canvas").AddComponent<Canvas>();
            var adaptor = new GameObject("button").AddComponent<EventAdaptor>();
            adaptor.transform.SetParent(canvas.transform);
            int clicks = 0;
            adaptor.onPointerClick += (_, _) => clicks++;
            HostInput.Click(adaptor.gameObject);
            Assert.Equal(1, clicks);
            Object.Destroy(canvas.gameObject);
        }

        [Fact]
        public void DOTweenSequenceMovesOverFramesAndCompletes()
        {
            var go = new GameObject("sequence");
            go.SetActive(false);
            var sequence = go.AddComponent<DOTweenSequence>();
            typeof(DOTweenSequence).GetField("m_Sequence", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(sequence, new[]
            {
                new DOTweenSequence.SequenceAnimation { AnimationType = DOTweenSequence.DOTweenType.DOLocalMoveX, Target = go.transform, ToValue = new Vector4(10, 0, 0, 0), DurationOrSpeed = 0.5f, Ease = Ease.Linear },
            });
            go.SetActive(true);
            bool completed = false;
            sequence.AddOnComplete(() => completed = true);
            sequence.Play();
            EngineLoop.RunFrames(6);
            Assert.InRange(go.transform.localPosition.x, 1f, 9f);
            Assert.False(completed);
            EngineLoop.RunFrames(15);
            Assert.Equal(10f, go.transform.localPosition.x, 3);
            Assert.True(completed);
            Object.Destroy(go);
        }

        [Fact]
        public void PlayedSoundsLeaveTheSceneListenerOn()
        {
            // The shared game is in the world, whose music plays through AudioManager.
            Assert.Contains("Audio/bgm_hospital", GameHost.Do("tree AudioGroup"));
            Assert.True(GameObject.Find("AudioListener").GetComponent<AudioListener>().enabled);
        }

        [Fact]
        public void DOTweenSequenceValueEndsOnItsToValue()
        {
            var go = new GameObject("value");
            go.SetActive(false);
            var image = go.AddComponent<UnityEngine.UI.Image>();
            var sequence = go.AddComponent<DOTweenSequence>();
            typeof(DOTweenSequence).GetField("m_Sequence", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(sequence, new[]
            {
                new DOTweenSequence.SequenceAnimation { AnimationType = DOTweenSequence.DOTweenType.DOValue, Target = image, ToValue = new Vector4(1, 0, 0, 1), DurationOrSpeed = 0.2f, Ease = Ease.Linear },
            });
            go.SetActive(true);
            sequence.Play();
            EngineLoop.RunFrames(10);
            Assert.Equal(Color.red, image.color);
            Object.Destroy(go);
        }

        [Fact]
        public void GameObjectPoolHidesWhatIsRecycled()
        {
            // The running game's tip pool hands out a tip; back in the pool it is inactive again.
            GameHost.Do("frames 1");
            var tip = GameObjectPool.Allocate("UI/Unit/Tip/tip_item.prefab");
            GameObjectPool.Recycle(tip);
            Assert.False(tip.activeSelf);
        }

        [Fact]
        public void HitTestsHoldWhatLiesInsideTheirShape()
        {
            // A box or rectangle 2 wide and 5 long from (10,0,0) holds the point 3 ahead, not one 1.5 aside.
            Assert.True(MathExtensions.PointInXZLineBox(new Vector3(10, 0, 0), Vector3.forward, 2, 5, new Vector3(10, 0, 3)));
            Assert.False(MathExtensions.PointInXZLineBox(new Vector3(10, 0, 0), Vector3.forward, 2, 5, new Vector3(11.5f, 0, 3)));
            Assert.True(MathExtensions.PointInRect(new Vector3(10, 0, 0), Vector3.forward, 2, 5, new Vector3(10, 0, 3)));
            Assert.False(MathExtensions.PointInRect(new Vector3(10, 0, 0), Vector3.forward, 2, 5, new Vector3(11.5f, 0, 3)));
            Assert.True(MathExtensions.PointInXZLineBox(new Vector3(10, 0, 0), new Vector3(-1, 0, 0), 2, 5, new Vector3(7, 0, 0)));
            // A 90 degree fan of radius 5 along x holds a point 3 ahead, but neither a point nor a small circle 20 ahead.
            Assert.True(MathExtensions.PointInFan(new Fan(Vector2.zero, Vector2.right, 5, 90), new Vector2(3, 1)));
            Assert.False(MathExtensions.PointInFan(new Fan(Vector2.zero, Vector2.right, 5, 90), new Vector2(20, 0)));
            Assert.False(MathExtensions.OverlapWithFan(new Fan(Vector2.zero, Vector2.right, 5, 90), new Circle(new Vector2(20, 0), 1)));
            // Just outside its angle, a circle touching the edge overlaps, near the apex or off the origin; one 1.5 off a long edge does not.
            Assert.True(MathExtensions.OverlapWithFan(new Fan(Vector2.zero, Vector2.right, 10, 90), new Circle(new Vector2(2, 2.5f), 1)));
            Assert.True(MathExtensions.OverlapWithFan(new Fan(new Vector2(10, 0), Vector2.right, 5, 90), new Circle(new Vector2(13, 3.6f), 1)));
            Assert.False(MathExtensions.OverlapWithFan(new Fan(Vector2.zero, Vector2.right, 100, 90), new Circle(new Vector2(62.6f, 64.6f), 1)));
            // A square 2 wide and 5 long facing up holds the point 3 ahead, not one 10 aside.
            Assert.True(MathExtensions.PointInSquare(new Square(Vector2.zero, new Vector2(0, 1), 5, 2), new Vector2(0, 3)));
            Assert.False(MathExtensions.PointInSquare(new Square(Vector2.zero, new Vector2(0, 1), 5, 2), new Vector2(-10, 3)));
            // Past a segment's end, far to its side, the end is the closest point.
            Assert.Equal(new Vector2(1, 0), MathExtensions.ClosestPoint(Vector2.zero, new Vector2(1, 0), new Vector2(3, 5)));
        }

        [Fact]
        public void LogColoursAreRichTextColours()
        {
            var colours = new System.Collections.Generic.List<string>();
            Application.LogCallback hear = (message, stack, type) =>
                colours.AddRange(System.Text.RegularExpressions.Regex.Matches(message, "<color=([^>]*)>").Select(match => match.Groups[1].Value));
            ULogger.LogLv = ULogger.LogLevel.DEBUG;
            Application.logMessageReceived += hear;
            ULogger.Dbg(1, "dbg");
            ULogger.Log(1, "log");
            ULogger.Warn(1, "warn");
            ULogger.Error(1, "error");
            Application.logMessageReceived -= hear;
            // Each is a '#' and six hex digits, with an opaque alpha where one is given.
            Assert.Equal(12, colours.Count);
            Assert.All(colours, colour => Assert.Matches("^#[0-9a-f]{6}(ff)?$", colour));
        }
    }
}
