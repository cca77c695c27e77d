using System;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace SzostaGra_Model
{
    /// <summary>
    /// Each test runs the real Game1 through Run(), as Program.Main does. A Probe component runs after
    /// Game1's own Update and Draw; keys and the gamepad reach the game through SDL's event queue.
    /// </summary>
    public class Game1Tests
    {
        [Fact]
        public void StartPutsBothMeshCountsInTheTitleAndBindsOneEffectToTheTeapot()
        {
            using Game1 game = new Game1();
            string title = null;
            Effect[] effects = null;
            new Probe(game, n =>
            {
                title = game.Window.Title;
                effects = game.Content.Load<Model>("teapot").Meshes
                    .SelectMany(mesh => mesh.MeshParts).Select(part => part.Effect).Distinct().ToArray();
                return false;
            });
            game.Run();

            Assert.Equal("Ilość siatek czajniczka: 1, ilość siatek kolesia: 1", title);
            BasicEffect efekt = Assert.IsType<BasicEffect>(Assert.Single(effects));
            Near(Matrix.CreateScale(0.2f) * Matrix.CreateTranslation(0.05f, 3.8f, 0.065f), efekt.World);
        }

        [Fact]
        public void DrawShowsBothModelsLitOnBlackWithTheTeapotOnTop()
        {
            using Game1 game = new Game1();
            Color[] pixels = null;
            new Probe(game, n => pixels == null, n =>
            {
                if (n < 5)
                    return;
                pixels = new Color[800 * 480];
                game.GraphicsDevice.GetBackBufferData(pixels);
            });
            game.Run();

            int Brightness(int x, int y) => pixels[y * 800 + x].R + pixels[y * 800 + x].G + pixels[y * 800 + x].B;
            // The corners, and beside the teapot at its height, are black.
            foreach (var (x, y) in new[] { (0, 0), (799, 0), (0, 479), (799, 479), (300, 50) })
                Assert.Equal(0, Brightness(x, y));
            Assert.True(Brightness(400, 300) > 150, "character");
            Assert.True(Brightness(405, 50) > 150, "teapot, above the character");
        }

        [Fact]
        public void ArrowKeysTurnBothModelsAndOppositeKeysCancelOut()
        {
            var (start, end, held) = Hold(Left);
            Assert.Equal(10, held);
            for (int i = 0; i < start.Length; i++)
                Near(start[i] * Matrix.CreateRotationY(-2f * held / 60), end[i]);

            (start, end, _) = Hold(Left, Right);
            for (int i = 0; i < start.Length; i++)
                Near(start[i], end[i]);
        }

        [Fact]
        public void BackOnTheGamepadEndsTheRun()
        {
            using Game1 game = new Game1();
            bool exiting = false;
            game.Exiting += (sender, args) => exiting = true;
            IntPtr gamepad = SDL_JoystickOpen(SDL_JoystickAttachVirtual(1 /* game controller */, 6, 15, 0));
            SDL_JoystickSetVirtualButton(gamepad, 4 /* Back */, 1);
            Probe probe = new Probe(game, n => n < 60);
            game.Run();

            Assert.True(exiting);
            Assert.True(probe.Updates < 60, "Back did not end the run");
        }

        const int Left = 80, Right = 79;

        /// <summary>Holds the arrow keys (SDL scancodes) from the first frame on, until Left has been down for 10 frames.</summary>
        static (Matrix[] start, Matrix[] end, int held) Hold(params int[] scancodes)
        {
            using Game1 game = new Game1();
            Matrix[] start = null, end = null;
            int held = 0;
            new Probe(game, n =>
            {
                if (n == 1)
                {
                    start = Worlds(game);
                    foreach (int scancode in scancodes)
                        PushKeyDown(scancode);
                }
                else if (Keyboard.GetState().IsKeyDown(Keys.Left) && ++held == 10)
                    end = Worlds(game);
                return end == null && n < 100;
            });
            game.Run();
            return (start, end, held);
        }

        /// <summary>The world matrices of the teapot's effect and of each of the character's parts.</summary>
        static Matrix[] Worlds(Game game) =>
            new[] { "teapot", "Dude/dude" }.SelectMany(name => game.Content.Load<Model>(name).Meshes)
                .SelectMany(mesh => mesh.MeshParts).Select(part => ((BasicEffect)part.Effect).World).ToArray();

        static void Near(Matrix expected, Matrix actual)
        {
            float[] e = Matrix.ToFloatArray(expected), a = Matrix.ToFloatArray(actual);
            for (int i = 0; i < 16; i++)
                Assert.True(Math.Abs(e[i] - a[i]) < 1e-4f, $"expected {expected}, got {actual}");
        }

        /// <summary>Runs after Game1's own Update and Draw; ends the run when update returns false.</summary>
        sealed class Probe : DrawableGameComponent
        {
            readonly Func<int, bool> update;
            readonly Action<int> draw;
            public int Updates, Draws;

            public Probe(Game game, Func<int, bool> update, Action<int> draw = null) : base(game)
            {
                this.update = update;
                this.draw = draw;
                game.Components.Add(this);
                // MonoGame deletes a disposed GL context only in its run loop, so disposing the game after
                // Run() leaves it for the next game to delete after SDL has quit, which crashes Mesa's GLX.
                game.Exiting += (sender, args) => game.GraphicsDevice.Dispose();
            }

            public override void Update(GameTime gameTime)
            {
                if (!update(++Updates))
                    Game.Exit();
            }

            public override void Draw(GameTime gameTime) => draw?.Invoke(++Draws);
        }

        // SDL, which MonoGame runs on, stands in for the keyboard and the gamepad.
        const string Sdl = "libSDL2-2.0.so.0";
        [DllImport(Sdl)] static extern int SDL_JoystickAttachVirtual(int type, int axes, int buttons, int hats);
        [DllImport(Sdl)] static extern IntPtr SDL_JoystickOpen(int index);
        [DllImport(Sdl)] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
        [DllImport(Sdl)] static extern int SDL_PushEvent(byte[] sdlEvent);

        static void PushKeyDown(int scancode)
        {
            byte[] sdlEvent = new byte[56];
            BitConverter.GetBytes(0x300).CopyTo(sdlEvent, 0);
            sdlEvent[12] = 1;
            BitConverter.GetBytes(scancode).CopyTo(sdlEvent, 16);
            BitConverter.GetBytes(scancode | 0x40000000).CopyTo(sdlEvent, 20);
            SDL_PushEvent(sdlEvent);
        }
    }
}
