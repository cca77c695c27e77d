using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SzostaGra_Model
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        GraphicsDeviceManager graphics;
        Model czajniczek;
        BasicEffect efektCzajniczek;

        Model dude;
        BasicEffect efektDude;

        public Game1()
        {
            this.IsMouseVisible = true;
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            // GraphicsDevice exists here because the GraphicsDeviceManager was created in the
            // constructor. LoadContent runs later, from base.Initialize, so these effects are
            // ready when models are bound to them.
            efektCzajniczek = new BasicEffect(this.GraphicsDevice);
            efektCzajniczek.World = Matrix.Identity;
            float wysokosc = 2f;
            efektCzajniczek.View = Matrix.CreateLookAt(
                new Vector3(0, wysokosc, 2.5f), 
                new Vector3(0, wysokosc, 0),
                Vector3.Up);
            // At the near plane of 1 the view is 2 units tall, a 90 degree vertical field of view.
            // The aspect ratio is read once here and is not updated if the viewport changes later.
            efektCzajniczek.Projection = Matrix.CreatePerspective(
                2*graphics.GraphicsDevice.Viewport.AspectRatio, 
                2, 1, 100);
            efektCzajniczek.PreferPerPixelLighting = true;
            efektCzajniczek.EnableDefaultLighting();

            // Clone before the teapot's scale and translation are applied, so the character's
            // effect starts from the identity world matrix with the same view, projection and
            // lighting.
            efektDude = (BasicEffect)efektCzajniczek.Clone();
            efektDude.World *= Matrix.CreateScale(0.05f);
            efektDude.TextureEnabled = true;

            // XNA multiplies row vectors, so the scale applied first leaves the later translation
            // in unscaled world units.
            efektCzajniczek.World *= Matrix.CreateScale(0.2f);
            efektCzajniczek.World *= Matrix.CreateTranslation(0.05f, 3.75f+0.05f,0.065f);
            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            czajniczek = Content.Load<Model>("teapot");
            this.Window.Title = 
                "Ilość siatek czajniczka: " + 
                czajniczek.Meshes.Count;
            foreach (ModelMesh mesh in czajniczek.Meshes)
            {
                foreach (ModelMeshPart meshPart in mesh.MeshParts)
                {
                    // All teapot parts share one effect instance, so changing
                    // efektCzajniczek.World moves every part at once.
                    meshPart.Effect = efektCzajniczek;
                }
            }

            dude = Content.Load<Model>("Dude/dude");
            this.Window.Title +=
                ", ilość siatek kolesia: "
                + dude.Meshes.Count;

            foreach (ModelMesh mesh in dude.Meshes)
                foreach (ModelMeshPart meshPart in mesh.MeshParts)
                {
                    // This assumes the imported model's parts all carry BasicEffect. Any other
                    // effect type throws InvalidCastException here.
                    BasicEffect efekt = (BasicEffect)meshPart.Effect;
                    efekt.World = efektDude.World;
                    efekt.View = efektDude.View;
                    efekt.Projection = efektDude.Projection;
                    efekt.EnableDefaultLighting();
                    efekt.PreferPerPixelLighting = true;
                }
        }

        /// <summary>
        /// Game1 specific content unload code goes here
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Allows the game to run game specific logic, checks for user input etc.
        /// </summary>
        /// <param name="gameTime">
        /// Provides a snapshot of timing values.
        /// </param>
        protected override void Update(GameTime gameTime)
        {
            // Allows the game to exit
            GamePadState gpState = GamePad.GetState(PlayerIndex.One);
            if (gpState.Buttons.Back == ButtonState.Pressed)
                this.Exit();

            KeyboardState klState = Keyboard.GetState();
            // Rotation speed is 2 radians per second of elapsed time. At 60 frames per second that
            // is about 0.033 radians per frame. Opposite keys held together cancel out.
            Matrix rotacje = Matrix.Identity;
            if (klState.IsKeyDown(Keys.Left))
                rotacje *= Matrix.CreateRotationY((float)(-2.0 *
                    gameTime.ElapsedGameTime.TotalSeconds));
            if (klState.IsKeyDown(Keys.Right))
                rotacje *= Matrix.CreateRotationY((float)(2.0 *
                    gameTime.ElapsedGameTime.TotalSeconds));
            if (klState.IsKeyDown(Keys.Up))
                rotacje *= Matrix.CreateRotationX((float)(-2.0 *
                    gameTime.ElapsedGameTime.TotalSeconds));
            if (klState.IsKeyDown(Keys.Down))
                rotacje *= Matrix.CreateRotationX((float)(2.0 *
                    gameTime.ElapsedGameTime.TotalSeconds));
            if (klState.IsKeyDown(Keys.OemComma))
                rotacje *= Matrix.CreateRotationZ((float)(2.0 *
                    gameTime.ElapsedGameTime.TotalSeconds));
            if (klState.IsKeyDown(Keys.OemPeriod))
                rotacje *= Matrix.CreateRotationZ((float)(-2.0 *
                    gameTime.ElapsedGameTime.TotalSeconds));
            // Appending the rotation after the existing world matrix turns each model about the
            // world origin. The translated teapot therefore swings around the origin rather than
            // spinning in place.
            efektCzajniczek.World *= rotacje;
            efektDude.World *= rotacje;
            // The character draws with the effects that came with its model, not with efektDude.
            // Its world matrix has to be copied into them every frame.
            foreach (ModelMesh mesh in dude.Meshes)
                foreach (ModelMeshPart meshPart in mesh.MeshParts)
                {
                    BasicEffect efekt = (BasicEffect)meshPart.Effect;
                    efekt.World = efektDude.World;
                }

            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">
        /// Provides a snapshot of timing values.
        /// </param>
        protected override void Draw(GameTime gameTime)
        {
            this.GraphicsDevice.Clear(Color.Black);

            foreach (ModelMesh mesh in czajniczek.Meshes)
                foreach (Effect effect in mesh.Effects)
                    mesh.Draw();

            foreach (ModelMesh mesh in dude.Meshes)
                foreach (Effect effect in mesh.Effects)
                    mesh.Draw();

            base.Draw(gameTime);
        }
    }
}
