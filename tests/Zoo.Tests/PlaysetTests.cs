using CalterelAudio;
using CalterelNavigation;
using DravoVik.Audio;
using DravoVik.Pieces;
using DravoVik.Stagings;
using Playset;
using UnityEngine;
using Xunit;

namespace Zoo.Tests
{
    public class PlaysetTests : SceneTest
    {
        [Fact]
        public void ThePlaysetStartsSilentlyStagesAndStepsItsManagers()
        {
            var scene = PlaysetScene.Open();
            Host.Step(60);

            // The staged giraffe stands on the ground; it woke while audio was off, so its
            // enable sound stayed silent, and audio is back on afterwards.
            var giraffe = scene.Ground.GetFirstContent() as Piece;
            Assert.Equal("Giraffe", giraffe.name);
            Assert.Equal(-2f, giraffe.Moveable.Position.x, 1);
            Assert.Equal(-3.5f, giraffe.Moveable.Position.y, 3);
            Assert.DoesNotContain("audio: play Hello", Host.Reports);
            Assert.True(MusicManager.IsEnabled && AudioOnEnable.IsEnabled && SocketAudio.IsEnabled);

            // The staging's pan push glided the view to the staging: each LateUpdate steps the pan.
            Assert.Equal(0f, scene.Pan.Moveable.Position.x, 2);

            var second = PieceManager.Instance.GetPiece(typeof(Zoo.AbbyGiraffe).AssemblyQualifiedName);
            scene.Air.Attach(second);
            Assert.Contains("audio: play Hello", Host.Reports);
        }

        [Fact]
        public void MusicFadesInWithTheSceneAndOutOnHome()
        {
            ZooApp.Start();
            ZooApp.OpenZoo();
            SceneNavigator.Instance.NavigateToScene(PlaysetScene.Build);
            while (!MusicManager.Instance) Host.Step();
            Host.Step();
            var player = AudioManager.Instance.Play(new AudioClip("Song"));
            MusicManager.Instance.PlayMusic(player, new AudioProximityPoint { Moveable = PlaysetScene.Current.Pan.Moveable });
            Assert.True(player.Volume < 0.1f);
            ZooApp.Settle();
            Assert.True(player.Volume > 0.8f);

            // The scene stays, covered, while the music fades out before it goes.
            TouchScript.Run("tap 51 707");
            Host.Step(28);
            Assert.True(player.Volume < 0.1f);
        }
    }
}
