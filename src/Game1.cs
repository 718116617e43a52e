using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace matrixx
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        List<Spark> sparkList = new List<Spark>();
        List<ScoreAlert> scoreAlertList = new List<ScoreAlert>();
        List<bgObj> bgObjList = new List<bgObj>();

        Random rand = new Random();

        public int displayWidth = 1280;
        public int displayHeight = 720;
        public int matrWidth = 10;
        public int matrHeight = 6;
        int players = 2;

        //gamepad stuff
        private PlayerIndex player1, player2;

        int difficulty;
        /// <summary>
        /// Cell codes: 0 is empty, 1 to 10 are colours, 11 and 12 are the centre wall blocks, 99
        /// marks a block for removal, and colour plus 200 is an unstable block drawn see-through.
        /// The array is 30 by 15 so the largest board (24 wide, 10 high) and the one-column overrun
        /// of the row shift both fit.
        /// </summary>
        private byte[,] matr = new byte[30, 15]; //main matrix
        /// <summary>
        /// Per-cell pixel offset for the sliding animation. 32 means a full cell still to travel,
        /// and it drops by 4 each frame, so one step takes 8 frames.
        /// </summary>
        private byte[,] animatr = new byte[30, 15];
        /// <summary>
        /// Holds a block's colour after its matr cell is set to 99, so the blast sparks can still
        /// be tinted.
        /// </summary>
        private byte[,] clrmatr = new byte[30, 15];

        //==Players=============================
        //Game object
        private byte[] pLeftSupply = new byte[1000];

        //Game object
        private byte[] pRightSupply = new byte[1000];

        //General
        int prevlevel = 0;

        /// <summary>
        /// CPU launch cooldown in logic ticks. It is reset to difficulty after each CPU launch and
        /// only counts in survival.
        /// </summary>
        int delay = 0;
        int background = 0;
        int levelmusic = 0;
        public int lightBox = 0;

        //game state
        int gameState = 20;

        /*
         * gameState:
         *  0 = menu
         *  1 = game running
         *  2 = pause menu
         *  3 = dead menu
         *  6 = going to game
         *  7 = game start screen
         *  8 = start game
         *  11 = highscores
         *  20 = load game
         *  21 = intro screen
         *  22 = intro screen
         *  77 = unlock
         *  78 = unlock
         */

        //is it survival mode game
        bool survival = false;

        //sounds
        SoundEffect menuChange;
        SoundEffect explode;
        SoundEffect launch;

        SoundEffect longwave;
        SoundEffect land;
        //music
        Song level1mus;
        Song level2mus;
        Song intromus;

        //pitch of new sfx
        float pitch = 0.0f;

        //sfx instance
        SoundEffectInstance fxInstance;

        //2nd player
        bool cpuPosWaiting = false;

        //==General=============================
        //General gameplay counters
        int playing;
        int quitstate = 0;
        int preGameDelay1 = 200;
        int preGameDelay2 = 300;
        int level = 0;
        int fadeLevel = 0;
        int menudelay = 0;
        long[] highscores = new long[30];

        string[] highscorenames = new string[30];

        /// <summary>
        /// Counts down every frame and wraps to 50.
        /// </summary>
        int bgObjAdd = 200; //time to add new bg object

        //shakes blocks before adding new row
        //offset in pixels for gui screenshake for slow shake and fast shake (faster as it gets near to adding new row)
        int shakeOffsetSlow = 0;
        int shakeOffsetFast = 0;
        int quitCount = 0;
        int menuPos = 0;
        int animCount = 0;
        int targetRow = 0;

        //X players games and lives
        int pLeftGames = 0;
        int pRightLives = 0; //no lives in survival

        //Y players games and lives
        int pRightGames = 0;
        int pLeftLives = 0;

        //scores
        long pLeftScore = 0;
        long pRightScore = 0;

        //insanely annoying system
        int pLeftForceLaunchCount = 0;
        int pRightForceLaunchCount = 0;
        /// <summary>
        /// Number of launches before the player's half is pushed one column toward the centre.
        /// nextLevel sets it to 20.
        /// </summary>
        int addRowAt = 5;
        /// <summary>
        /// Logic ticks without a launch before one is forced. The 3, 2, 1 countdown shows at 30, 20
        /// and 10 ticks before.
        /// </summary>
        int forceLaunchAt = 100;
        int gameOverNextLevCount = 0;
        bool p2control = false;

        //current position in the 1000 long supply array
        int pLeftSupplyPos;
        int pRightSupplyPos;

        //in block spaces, 0 at top
        int pLeftLauncherPos = 0;
        int pLeftLauncherPrevPos = 0;
        int pRightLauncherPrevPos = 0;
        int pRightLauncherPos = 0;
        //in pixels 32 pixels per row
        int pLeftLauncherAnim = 0;
        int pRightLauncherAnim = 0;
        byte pLeftNext;
        byte pRightNext;
        int preGameCount = 0;
        int pLeftScoreMult = 0;
        int pRightScoreMult = 0;
        //blocks x to go to reload X
        int pLeftReloadCount = 0;

        //blocks y to go to reload X
        int pRightReloadCount = 0;
        int pLeftAddRowCount = 0;
        int pRightAddRowCount = 0;
        int numberOfOrbs;
        int startOrb;

        KeyboardState keyboardState;
        GamePadState gamePad1State;
        GamePadState gamePad2State;

        bool pRightReload = false;
        bool pLeftReload = false;
        private int pLeftGameOver = 0;
        private int pRightGameOver = 0;

        Texture2D bgGrid;
        Texture2D dot;
        Texture2D blockglow;
        Texture2D launcher;
        Texture2D corner;
        Texture2D corner2;
        Texture2D menuBG;
        Texture2D fadeBG;
        Texture2D sprk;
        Texture2D bg2;
        Texture2D bg3;
        Texture2D bg4;
        Texture2D bg5;
        Texture2D title;
        Texture2D p1;
        Texture2D p1p2;
        Texture2D miniblock;
        Texture2D startscreen;
        Texture2D introBG;
        Texture2D pressstart;
        Texture2D unlock;

        SpriteFont scoreFont;
        SpriteFont scoreAlertFont;

        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            graphics.PreferredBackBufferWidth = displayWidth;
            graphics.PreferredBackBufferHeight = displayHeight;

            this.Components.Add(new GamerServicesComponent(this));
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            for (int i = 0; i < 20; i++)
            {
                // Only slots 0 to 19 are cleared. The table holds 30 so the insert in nextLevel
                // can write slot 20 and shift into it.
                highscores[i] = 0;
                highscorenames[i] = "";
            }
            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);

            bgGrid = this.Content.Load<Texture2D>("block");
            dot = this.Content.Load<Texture2D>("square32");
            blockglow = this.Content.Load<Texture2D>("blockglow");
            launcher = this.Content.Load<Texture2D>("launcher");
            corner = this.Content.Load<Texture2D>("corner");
            corner2 = this.Content.Load<Texture2D>("corner2");
            fadeBG = this.Content.Load<Texture2D>("bgfade");
            sprk = this.Content.Load<Texture2D>("spark");
            bg2 = this.Content.Load<Texture2D>("bg2");
            bg3 = this.Content.Load<Texture2D>("bg3");
            bg4 = this.Content.Load<Texture2D>("bg4");
            bg5 = this.Content.Load<Texture2D>("bg5");
            p1p2 = this.Content.Load<Texture2D>("p1p2");
            introBG = this.Content.Load<Texture2D>("introscr");
            p1 = this.Content.Load<Texture2D>("p1");
            miniblock = this.Content.Load<Texture2D>("miniblock");
            startscreen = this.Content.Load<Texture2D>("startScreen");
            pressstart = this.Content.Load<Texture2D>("introscr2");
            title = this.Content.Load<Texture2D>("title");
            menuChange = this.Content.Load<SoundEffect>("FX_014");
            explode = this.Content.Load<SoundEffect>("FX081");
            launch = this.Content.Load<SoundEffect>("FX230");
            longwave = this.Content.Load<SoundEffect>("Long Wave _01");
            land = this.Content.Load<SoundEffect>("Gob07");
            level1mus = this.Content.Load<Song>("level1");
            level2mus = this.Content.Load<Song>("level2");
            intromus = this.Content.Load<Song>("intro");
            unlock = this.Content.Load<Texture2D>("unlock");
            scoreFont = Content.Load<SpriteFont>(@"fonts\RastaManOblique");
            scoreAlertFont = Content.Load<SpriteFont>(@"fonts\scoreAlert");
            menuBG = this.Content.Load<Texture2D>("homescrbg");
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // The whole update is frozen while the system guide overlay is open, including the
            // game-over and menu timers.
            if (!Guide.IsVisible)
            {
                if (gameState == 3) //gameover
                {
                    menudelay++;
                    // Game over returns to the menu by itself after 1200 frames.
                    if (menudelay == 1200)
                    {
                        menudelay = 0;
                        gameState = 0;
                    }
                    keyboardState = Keyboard.GetState();
                    gamePad1State = GamePad.GetState(player1);
                    if (gamePad1State.Buttons.A == ButtonState.Pressed || keyboardState.IsKeyDown(Keys.Z))
                    {
                        gameState = 11;
                        menudelay = 0;

                    }

                    // gamePad2State is only refreshed during play with a second pad attached, so
                    // this reads the last state from the match.
                    if (gamePad2State.Buttons.A == ButtonState.Pressed || keyboardState.IsKeyDown(Keys.Z))
                    {
                        menudelay = 0;
                        gameState = 11;
                    }

                }

                if (gameState == 11)	//highscores
                {
                    menudelay++;
                    // The score table returns to the menu after 500 frames. menudelay 25 gives the
                    // menu 25 frames before it takes input again, since it needs more than 50.
                    if (menudelay > 500)
                    {
                        menudelay = 25;
                        gameState = 0;
                    }
                    keyboardState = Keyboard.GetState();
                    gamePad1State = GamePad.GetState(player1);

                    if (menudelay > 50 && (keyboardState.IsKeyDown(Keys.Z) || gamePad1State.Buttons.A == ButtonState.Pressed))
                    {
                        menudelay = 25;
                        gameState = 0;
                    }
                }

                if (gameState == 0) 	//menu
                {
                    //krash fix hack
                    if (playing != 1)
                    {
                        MediaPlayer.Stop();
                        MediaPlayer.Play(intromus);
                        MediaPlayer.IsRepeating = true;
                        playing = 1;
                    }

                    fadeLevel = 0;
                    menudelay++;
                    // Capped so the counter cannot grow without limit while the menu sits idle.
                    if (menudelay > 2000)
                    {
                        menudelay = 2000;
                    }
                    // Input only counts once menudelay passes 50. Each accepted press sets it back
                    // to 25, so a held key repeats about every 25 frames.
                    if (menudelay > 50)
                    {
                        keyboardState = Keyboard.GetState();
                        gamePad1State = GamePad.GetState(player1);

                        if (keyboardState.IsKeyDown(Keys.Q) || gamePad1State.ThumbSticks.Left.Y > 0 || gamePad1State.DPad.Up == ButtonState.Pressed)
                        {
                            menuPos--;
                            if (menuPos < 0)
                            {
                                menuPos = 0;
                            }

                            menudelay = 25;
                            //krash fix hack so it fails silently if it fails
                            try
                            {
                                fxInstance = menuChange.Play(1f);
                            }
                            catch (Exception)
                            { }

                        }

                        if (keyboardState.IsKeyDown(Keys.A) || gamePad1State.ThumbSticks.Left.Y < 0 || gamePad1State.DPad.Down == ButtonState.Pressed)
                        {
                            menuPos++;
                            // The menu has four entries in the full game (0 to 3) and a fifth,
                            // Unlock, only in trial mode.
                            if (!Guide.IsTrialMode)
                            {
                                if (menuPos > 3)
                                {
                                    menuPos = 3;
                                }
                            }
                            else
                            {
                                if (menuPos > 4)
                                {
                                    menuPos = 4;
                                }
                            }
                            menudelay = 25;
                            //krash fix hack so it fails silently if it fails
                            try
                            {
                                fxInstance = menuChange.Play(1f);
                            }
                            catch (Exception)
                            { }
                        }

                        // menuPos 0 is CPU match, 1 is two-player, 2 is survival, 3 exits and 4
                        // opens the unlock screen. startGame runs now so mode flags are set before
                        // the fade. It runs again in state 8.
                        if (keyboardState.IsKeyDown(Keys.Z) || gamePad1State.Buttons.A == ButtonState.Pressed)
                        {
                            if (menuPos == 0)
                            {
                                survival = false;
                                players = 1;
                                gameState = 6;
                                fadeLevel = 255;
                                startGame();
                            }

                            if (menuPos == 1)
                            {
                                survival = false;
                                players = 2;
                                gameState = 6;
                                fadeLevel = 255;
                                startGame();
                            }

                            if (menuPos == 2)
                            {
                                survival = true;
                                players = 1;
                                gameState = 6;
                                fadeLevel = 255;
                                startGame();
                            }

                            if (menuPos == 3)
                            {
                                this.Exit();
                            }
                            if (menuPos == 4)
                            {
                                gameState = 77;
                            }
                            menudelay = 25;
                        }
                    }
                }

                if (gameState == 6)
                {
                    // Fades the start screen in at 4 per frame. From 255 this takes about 63
                    // frames, then it waits in state 7 for A or Z.
                    fadeLevel -= 4;
                    if (fadeLevel < 4)
                    {
                        gameState = 7;
                    }
                }

                if (gameState == 7)
                {
                    keyboardState = Keyboard.GetState();
                    gamePad1State = GamePad.GetState(player1);

                    if (gamePad1State.Buttons.A == ButtonState.Pressed || keyboardState.IsKeyDown(Keys.Z))
                    {
                        gameState = 8;
                    }

                    if (gamePad2State.Buttons.A == ButtonState.Pressed || keyboardState.IsKeyDown(Keys.Z))
                    {
                        gameState = 8;
                    }
                }

                if (gameState == 77)
                {
                    // Holds here until menudelay counts down to 1 so the A press that opened this
                    // screen does not confirm it straight away.
                    fadeLevel = 1;
                    menudelay--;
                    if (menudelay < 1)
                    {
                        menudelay = 1;
                        keyboardState = Keyboard.GetState();
                        gamePad1State = GamePad.GetState(player1);
                        if (gamePad1State.Buttons.A == ButtonState.Pressed || keyboardState.IsKeyDown(Keys.Z))
                        {
                            menudelay = 100;
                            gameState = 78;
                        }
                    }
                }

                if (gameState == 78)
                {
                    menudelay--;
                    if (menudelay < 1)
                    {
                        //If we are not in a trial mode, Show a message for the user to upgrade directly from the game
                        //This method can only be invoked on the UI thread, so we need to queue it up to be called from Update()
                        try
                        {
                            // The store dialog needs a signed-in profile. A privilege exception
                            // opens sign-in for one pane instead, and the state still returns to
                            // the menu.
                            Guide.ShowMarketplace(player1);
                            gameState = 0;
                        }
                        catch (GamerPrivilegeException)
                        {
                            Guide.ShowSignIn(1, true);
                        }
                        gamePad1State = GamePad.GetState(player1);
                        if (gamePad1State.Buttons.A == ButtonState.Pressed || keyboardState.IsKeyDown(Keys.Z))
                        {
                            menuPos = 0;

                        }
                        gameState = 0;
                    }
                }

                // State 20 runs one frame: plays the intro sound and starts the intro fade from
                // 275, so the overlay stays fully black for about 20 frames before it visibly
                // fades.
                if (gameState == 20) //load game screen
                {
                    fxInstance = longwave.Play(0.5f);
                    gameState = 21;
                    fadeLevel = 275;
                }

                if (gameState == 21)
                {
                    fadeLevel--;
                    if (fadeLevel < 1)
                    {
                        fadeLevel = 1;
                        keyboardState = Keyboard.GetState();
                        // Whichever of the four pads presses Start becomes player1, so any
                        // controller slot can drive the game. Z on the keyboard continues without
                        // changing player1.
                        for (int i = 0; i < 4; i++)
                        {
                            GamePadState tempState = GamePad.GetState((PlayerIndex)i);
                            if (tempState.Buttons.Start == ButtonState.Pressed)
                            {
                                player1 = (PlayerIndex)i;
                                gameState = 22;
                            }

                            if (keyboardState.IsKeyDown(Keys.Z))
                            {
                                gameState = 22;
                            }
                        }

                    }
                }

                if (gameState == 22)
                {
                    fadeLevel++;
                    // The intro fades out over about 300 frames before the menu.
                    if (fadeLevel > 300)
                    {
                        gameState = 0;
                    }
                }

                if (gameState == 8)	//start game
                {
                    // The fade to black, then the board is rebuilt. startGame then nextLevel run
                    // here so counters reset just before play begins.
                    fadeLevel += 4;
                    if (fadeLevel > 250)
                    {
                        startGame();
                        nextLevel();
                        gameState = 1;
                    }
                }

                if (gameState == 1)	//game running
                {
                    foreach (Spark s in sparkList)
                    {
                        s.Update(gameTime, Window.ClientBounds);
                    }

                    foreach (bgObj b in bgObjList)
                    {
                        b.Update(gameTime, Window.ClientBounds);
                    }

                    foreach (ScoreAlert s in scoreAlertList)
                    {
                        s.Update(gameTime, Window.ClientBounds);
                    }

                    // Walked backwards so Remove does not shift entries that have not been checked
                    // yet.
                    for (int i = scoreAlertList.Count - 1; i >= 0; i--)
                    {
                        if (scoreAlertList[i].age < 1)
                        {
                            scoreAlertList.Remove(scoreAlertList[i]);
                        }
                    }

                    for (int i = sparkList.Count - 1; i >= 0; i--)
                    {
                        if (sparkList[i].age < 1)
                        {
                            sparkList.Remove(sparkList[i]);
                        }
                    }

                    // Pre-level sequence. nextLevel sets preGameCount to 100, so the fade 255 - (n
                    // - 100) * 6 goes from 255 at 100 to 21 at 139, then 0. "Ready" shows at 200,
                    // "GO!" at 300, and play logic starts at 302.
                    if (preGameCount < 302)
                    {
                        if (preGameCount < 140)
                        {
                            fadeLevel = 255 - ((preGameCount - 100) * 6);
                        }
                        else
                        {
                            fadeLevel = 0;
                        }
                        preGameCount++;
                        if (preGameCount == preGameDelay1)
                        {
                            scoreAlertList.Add(new ScoreAlert("Ready...", new Vector2(500, 300), new Point(0, 0), Color.Yellow, 0, 0, Vector2.Zero, 0, 60));
                        }
                        if (preGameCount == preGameDelay2)
                        {
                            scoreAlertList.Add(new ScoreAlert("GO!", new Vector2(500, 300), new Point(0, 0), Color.Yellow, 0, 0, Vector2.Zero, 0, 60));
                        }
                    }
                    else
                    {
                        if (pLeftGameOver == 1 || pRightGameOver == 1)
                        {
                            // After a half fills, 600 frames pass before the next round. In the
                            // last 40 the screen fades to black, from 21 at 39 to 255 at 0, and
                            // the level music stops.
                            if (gameOverNextLevCount > 0)
                            {
                                gameOverNextLevCount--;
                                if (pLeftLives > 1 && pRightLives > 1 && gameOverNextLevCount < 40 && pLeftLives > 0 && pRightLives > 0)
                                {
                                    fadeLevel = 255 - (gameOverNextLevCount * 6);
                                    if (fadeLevel > 253)
                                    {
                                        fadeLevel = 255;
                                    }
                                    if (playing != 0)
                                    {
                                        MediaPlayer.Stop();
                                        playing = 0;
                                    }
                                }
                            }
                            else
                            {
                                // In survival only clearing the CPU side moves to a new level.
                                // Losing replays the same level, and nextLevel keeps the layout
                                // because level equals prevlevel.
                                if (survival)
                                {
                                    if (pRightGameOver == 1 && pLeftLives > 0 && pRightLives > 0)
                                    {
                                        prevlevel = level;
                                        level++;
                                        background++;
                                        if (background > 3)
                                        {
                                            background = 0;
                                        }
                                    }
                                }
                                else
                                {
                                    if (pLeftLives > 0 && pRightLives > 0)
                                    {
                                        prevlevel = level;
                                        level++;
                                        background++;
                                        if (background > 3)
                                        {
                                            background = 0;
                                        }
                                    }
                                }

                                nextLevel();
                            }
                        }

                        // Flips the fast shake every frame between 2 and -2. The slow shake only
                        // flips once per logic tick.
                        if (shakeOffsetFast > 1)
                        {
                            shakeOffsetFast = -2;
                        }
                        else
                        {
                            shakeOffsetFast = 2;
                        }

                        // animCount counts 32 down by 4 per frame. Game logic runs only when it
                        // drops below 1, so one tick is every 8 frames.
                        animCount -= 4;
                        bgObjAdd--;
                        if (bgObjAdd < 1)
                        {
                            bgObjAdd = 50;
                        }

                        //row animation
                        for (int y = 0; y < matrHeight; y++)
                        {
                            for (int x = 0; x < matrWidth / 2; x++)
                            {
                                if (animatr[x, y] == 4 && matr[x + 1, y] != 0) //clangs are what make the game special
                                {
                                    //krash fix hack so it fails silently if it fails
                                    try
                                    {
                                        pitch = 0.5f - (rand.Next(0, 10) / 10f);
                                        fxInstance = land.Play(0.5f, pitch, 0f, false);
                                    }
                                    catch (Exception)
                                    { }
                                }
                                // An unstable block (colour + 200) settles into its plain colour
                                // once the cell nearer the centre is occupied.
                                if (matr[x + 1, y] != 0 && matr[x, y] > 199)
                                {
                                    matr[x, y] -= 200; //collapse unstable blocks
                                }
                                // The old offset is kept in m because animatr is overwritten with
                                // the shared animCount on the next line, while the spark check
                                // needs the old value.
                                byte m = animatr[x, y];
                                if (m > 0)
                                {
                                    animatr[x, y] = (byte)animCount;
                                }
                                if (m == 4 && matr[x + 1, y] != 0)
                                {
                                    for (int z = 0; z < 8; z++)
                                    {
                                        sparkList.Add(new Spark(sprk, new Vector2((((displayWidth - (matrWidth * 32)) / 2) + (x * 32)) + 32, z + ((displayHeight - (matrHeight * 32)) / 2) + (y * 32)), new Point(5, 5),
                                        Color.White, rand.Next(0, 180), 5, Vector2.Zero, 0, 60, true));
                                    }
                                }
                            }
                        }
                        // Mirror of the loop above for the right half, where blocks move toward
                        // lower x.
                        for (int y = 0; y < matrHeight; y++)
                        {
                            for (int x = (matrWidth / 2); x < matrWidth; x++)
                            {
                                if (animatr[x, y] == 4 && matr[x - 1, y] != 0) //clangs are what make the game special
                                {
                                    //krash fix hack so it fails silently if it fails
                                    try
                                    {
                                        pitch = 0.5f - (rand.Next(0, 10) / 10f);
                                        fxInstance = land.Play(0.5f, pitch, 0f, false);
                                    }
                                    catch (Exception)
                                    { }
                                }
                                if (matr[x - 1, y] != 0 && matr[x, y] > 199)
                                {
                                    matr[x, y] -= 200; //collapse unstable blocks
                                }
                                byte m = animatr[x, y];
                                if (m > 0)
                                {
                                    animatr[x, y] = (byte)animCount;
                                }
                                if (m == 4 && matr[x - 1, y] != 0)
                                {
                                    for (int z = 0; z < 8; z++)
                                    {
                                        sparkList.Add(new Spark(sprk, new Vector2((((displayWidth - (matrWidth * 32)) / 2) + (x * 32)), z + ((displayHeight - (matrHeight * 32)) / 2) + (y * 32)), new Point(5, 5),
                                        Color.White, rand.Next(180, 360), 5, Vector2.Zero, 0, 60, true));
                                    }
                                }
                            }
                        }

                        if (animCount < 1)
                        {
                            pLeftScoreMult--;
                            if (pLeftScoreMult < 0)
                            {
                                pLeftScoreMult = 0;
                            }
                            pRightScoreMult--;
                            if (pRightScoreMult < 0)
                            {
                                pRightScoreMult = 0;
                            }
                            pLeftLauncherPrevPos = pLeftLauncherPos;
                            pRightLauncherPrevPos = pRightLauncherPos;
                            // Once the left half is full, its blocks on the right side turn blue
                            // and the left's own turn into code 11, which the match scan skips.
                            if (pLeftGameOver == 1)
                            {
                                //clear outside
                                for (int y = 0; y < matrHeight; y++)
                                {
                                    for (int x = matrWidth / 2; x < matrWidth; x++)
                                    {
                                        if (matr[x, y] != 0)
                                        {
                                            matr[x, y] = 3; //makes everything blue
                                        }
                                    }
                                }

                                for (int y = 0; y < matrHeight; y++)
                                {
                                    for (int x = 0; x < (matrWidth / 2); x++)
                                    {
                                        if (matr[x, y] != 0)
                                        {
                                            matr[x, y] = 11; //makes everything unstable
                                        }
                                    }
                                }
                            }
                            // Mirror for a full right half: right blocks turn red and the left
                            // half's blocks become code 11.
                            if (pRightGameOver == 1)
                            {
                                //clear inside
                                for (int y = 0; y < matrHeight; y++)
                                {
                                    for (int x = 0; x < (matrWidth / 2); x++)
                                    {
                                        if (matr[x, y] != 0)
                                        {
                                            matr[x, y] = 1; //makes everything red
                                        }
                                    }
                                }

                                for (int y = 0; y < matrHeight; y++)
                                {
                                    for (int x = matrWidth / 2; x < matrWidth; x++)
                                    {
                                        if (matr[x, y] != 0)
                                        {
                                            matr[x, y] = 11; //makes everything unstable
                                        }
                                    }
                                }
                            }

                            //check game states
                            updatePRight();
                            updatePLeft();

                            // A left row counts as full only when every cell from 0 to the centre
                            // is filled. Any one full row ends the round for that side.
                            for (int y = 0; y < matrHeight; y++)
                            {
                                int iswholerowfull = 1;
                                for (int x = 0; x < matrWidth / 2; x++)
                                {
                                    if (matr[x, y] == 0)
                                    {
                                        iswholerowfull = 0;
                                    }
                                }
                                if (iswholerowfull == 1)
                                {
                                    pLeftGameOver = 1;
                                }
                            }

                            for (int y = 0; y < matrHeight; y++)
                            {
                                int iswholerowfull = 1;
                                // The loop stops before column matrWidth/2, which holds the wall,
                                // so only cells outside it are checked.
                                for (int x = matrWidth - 1; x > matrWidth / 2; x--)
                                {
                                    if (matr[x, y] == 0)
                                    {
                                        iswholerowfull = 0;
                                    }
                                }
                                if (iswholerowfull == 1)
                                {
                                    pRightGameOver = 1;
                                }
                            }
                            // Pause is read from the state kept at the last tick, so the press has
                            // to land on a tick frame. Pause input is then handled in Draw.
                            if (keyboardState.IsKeyDown(Keys.H) || gamePad1State.Buttons.Start == ButtonState.Pressed)
                            {
                                gameState = 2;
                            }

                            if (shakeOffsetSlow > 1)
                            {
                                shakeOffsetSlow = -2;
                            }
                            else
                            {
                                shakeOffsetSlow = 2;
                            }
                            if (pLeftGameOver == 0 && pRightGameOver == 0)
                            {
                                pLeftForceLaunchCount++;
                                // The right force timer only runs in two-player. The CPU launches
                                // on its own schedule.
                                if (players == 2) //only player 1 needs the timer in 2 player
                                {
                                    pRightForceLaunchCount++;
                                }
                                if (pLeftForceLaunchCount == forceLaunchAt - 30)
                                {
                                    scoreAlertList.Add(new ScoreAlert("3", new Vector2((((displayWidth - (matrWidth * 32)) / 2) - 64), (((displayHeight - (matrHeight * 32)) / 2)) + ((pLeftLauncherPos * 32) + pLeftLauncherAnim)), new Point(0, 0), Color.Yellow, 0, 0, Vector2.Zero, 0, 60));
                                }
                                if (pLeftForceLaunchCount == forceLaunchAt - 20)
                                {
                                    scoreAlertList.Add(new ScoreAlert("2", new Vector2((((displayWidth - (matrWidth * 32)) / 2) - 64), (((displayHeight - (matrHeight * 32)) / 2)) + ((pLeftLauncherPos * 32) + pLeftLauncherAnim)), new Point(0, 0), Color.Yellow, 0, 0, Vector2.Zero, 0, 60));
                                }
                                if (pLeftForceLaunchCount == forceLaunchAt - 10)
                                {
                                    scoreAlertList.Add(new ScoreAlert("1", new Vector2((((displayWidth - (matrWidth * 32)) / 2) - 64), (((displayHeight - (matrHeight * 32)) / 2)) + ((pLeftLauncherPos * 32) + pLeftLauncherAnim)), new Point(0, 0), Color.Yellow, 0, 0, Vector2.Zero, 0, 60));
                                }


                                if (pRightForceLaunchCount == forceLaunchAt - 30)
                                {
                                    scoreAlertList.Add(new ScoreAlert("3", new Vector2((((displayWidth - (matrWidth * 32)) / 2) + (matrWidth * 32)), (((displayHeight - (matrHeight * 32)) / 2)) + ((pRightLauncherPos * 32) + pRightLauncherAnim)), new Point(0, 0), Color.Yellow, 0, 0, Vector2.Zero, 0, 60));
                                }
                                if (pRightForceLaunchCount == forceLaunchAt - 20)
                                {
                                    scoreAlertList.Add(new ScoreAlert("2", new Vector2((((displayWidth - (matrWidth * 32)) / 2) + (matrWidth * 32)), (((displayHeight - (matrHeight * 32)) / 2)) + ((pRightLauncherPos * 32) + pRightLauncherAnim)), new Point(0, 0), Color.Yellow, 0, 0, Vector2.Zero, 0, 60));
                                }
                                if (pRightForceLaunchCount == forceLaunchAt - 10)
                                {
                                    scoreAlertList.Add(new ScoreAlert("1", new Vector2((((displayWidth - (matrWidth * 32)) / 2) + (matrWidth * 32)), (((displayHeight - (matrHeight * 32)) / 2)) + ((pRightLauncherPos * 32) + pRightLauncherAnim)), new Point(0, 0), Color.Yellow, 0, 0, Vector2.Zero, 0, 60));
                                }
                            }

                            // The CPU picks a new target row only after its half has settled,
                            // which updatePRight shows by setting pRightReload.
                            if (players == 1 && !cpuPosWaiting && pRightReload)
                            {
                                cpuTurn();
                                cpuPosWaiting = true;
                                pRightReload = false;
                            }

                            // Restarts the 8-frame step and clears the launcher slide offsets.
                            // They are set again at the bottom of Update from the position change.
                            animCount = 32;
                            pLeftLauncherAnim = 0;
                            pRightLauncherAnim = 0;

                            //Reload left launcher
                            pLeftReloadCount--;
                            if (pLeftReloadCount < 0)
                            {
                                pLeftReloadCount = 0;
                            }
                            if (pLeftReloadCount == 1)
                            {
                                pLeftSupplyPos = (pLeftSupplyPos + 1) % 1000;
                            }

                            //Reload right launcher
                            pRightReloadCount--;
                            if (pRightReloadCount < 0)
                            {
                                pRightReloadCount = 0;
                            }
                            // Right refreshes its preview one tick before it can fire.
                            // pRightSupplyPos has already moved on at launch.
                            if (pRightReloadCount == 1)
                            {
                                pRightNext = pRightSupply[(pRightSupplyPos + 1) % 1000];
                            }
                            keyboardState = Keyboard.GetState();

                            gamePad1State = GamePad.GetState(player1);
                            // Player 2's pad is read only once a Start press has claimed it.
                            if (p2control == true)
                            {
                                gamePad2State = GamePad.GetState(player2);
                            }

                            //left launcher move up
                            if (keyboardState.IsKeyDown(Keys.Q) || gamePad1State.ThumbSticks.Left.Y > 0 || gamePad1State.DPad.Up == ButtonState.Pressed)
                            {
                                pLeftLauncherPos--;
                                pLeftLauncherAnim = 0;
                                if (pLeftLauncherPos < 0)
                                {
                                    pLeftLauncherPos = 0;
                                }
                            }

                            //left launcher move down
                            if (keyboardState.IsKeyDown(Keys.A) || gamePad1State.ThumbSticks.Left.Y < 0 || gamePad1State.DPad.Down == ButtonState.Pressed)
                            {
                                pLeftLauncherPos++;
                                pLeftLauncherAnim = 0;
                                if (pLeftLauncherPos > matrHeight - 1)
                                {
                                    pLeftLauncherPos = matrHeight - 1;
                                }
                            }

                            if (pLeftGameOver == 0 && pRightGameOver == 0)
                            {
                                if (keyboardState.IsKeyDown(Keys.Z) || pLeftForceLaunchCount > forceLaunchAt || gamePad1State.Buttons.A == ButtonState.Pressed)
                                {

                                    if (pLeftReloadCount == 0)
                                    {

                                        // On the launch that fills the counter, the left half and
                                        // the centre wall shift one column right, into the
                                        // opponent's half. This writes column matrWidth, which
                                        // fits because the array has 30 columns.
                                        if (pLeftAddRowCount == addRowAt)
                                        {
                                            pLeftAddRowCount = 0;
                                            //shift all blocks to the right if needed
                                            for (int y = 0; y < matrHeight; y++)
                                            {
                                                for (int x = matrWidth - 1; x > ((matrWidth / 2) - 1); x--)
                                                {
                                                    matr[x + 1, y] = matr[x, y];
                                                }
                                            }
                                        }

                                        pLeftAddRowCount++;
                                        pLeftReloadCount = 1;
                                        pLeftForceLaunchCount = 0;
                                        // Counts cells to the first occupied one in the launch
                                        // row, starting from 2. The wall always fills its columns,
                                        // so the loop ends at the centre at the latest.
                                        do
                                        {
                                            pLeftReloadCount++;
                                        } while (matr[pLeftReloadCount, pLeftLauncherPos] == 0);

                                        // The block is placed at column 0 and gravity carries it
                                        // inward one cell per tick.
                                        matr[0, pLeftLauncherPos] = pLeftSupply[pLeftSupplyPos];
                                        //krash fix hack so it fails silently if it fails
                                        try
                                        {
                                            pitch = 0.5f - (rand.Next(0, 10) / 10f);
                                            fxInstance = launch.Play(0.3f, pitch, 0f, false);
                                        }
                                        catch (Exception)
                                        { }

                                        if (pLeftSupplyPos > 999)
                                        {
                                            pLeftSupplyPos = 0;
                                        }
                                    }

                                }
                            }

                            //player 2 input
                            if (players == 2)
                            {
                                if (p2control == false)
                                {
                                    // In two-player, the first other pad to press Start becomes
                                    // player 2. player1's own pad is skipped.
                                    for (int i = 0; i < 4; i++)
                                    {
                                        GamePadState tempState = GamePad.GetState((PlayerIndex)i);
                                        if (tempState.Buttons.Start == ButtonState.Pressed)
                                        {
                                            if (i != (int)player1)
                                            {
                                                player2 = (PlayerIndex)i;
                                                p2control = true;
                                            }
                                        }
                                    }
                                }

                                //right launcher move up
                                if (keyboardState.IsKeyDown(Keys.Q) || gamePad2State.ThumbSticks.Left.Y > 0 || gamePad2State.DPad.Up == ButtonState.Pressed)
                                {
                                    pRightLauncherPos--;
                                    pRightLauncherAnim = 0;
                                    if (pRightLauncherPos < 0)
                                    {
                                        pRightLauncherPos = 0;
                                    }
                                }

                                //right launcher move down
                                if (keyboardState.IsKeyDown(Keys.A) || gamePad2State.ThumbSticks.Left.Y < 0 || gamePad2State.DPad.Down == ButtonState.Pressed)
                                {
                                    pRightLauncherPos++;
                                    pRightLauncherAnim = 0;
                                    if (pRightLauncherPos > matrHeight - 1)
                                    {
                                        pRightLauncherPos = matrHeight - 1;
                                    }
                                }

                                if (pLeftGameOver == 0 && pRightGameOver == 0)
                                {
                                    if (keyboardState.IsKeyDown(Keys.Z) || pRightForceLaunchCount > forceLaunchAt || gamePad2State.Buttons.A == ButtonState.Pressed)
                                    {
                                        if (pRightReloadCount == 0)
                                        {

                                            // Mirror of the left push: right half and wall shift
                                            // one column left. The loop starts at x = 1 so the
                                            // index never goes below 0.
                                            if (pRightAddRowCount == addRowAt)
                                            {
                                                pRightAddRowCount = 0;
                                                //shift all blocks to the left if needed
                                                for (int y = 0; y < matrHeight; y++)
                                                {
                                                    for (int x = 1; x < ((matrWidth / 2)); x++)
                                                    {
                                                        matr[x - 1, y] = matr[x, y];
                                                    }
                                                }
                                            }

                                            pRightAddRowCount++;
                                            pRightForceLaunchCount = 0;
                                            pRightReloadCount = 1;
                                            // Counts from the right edge inward to the first
                                            // filled cell, the same as the left side.
                                            do
                                            {
                                                pRightReloadCount++;
                                            } while (matr[matrWidth - pRightReloadCount, pRightLauncherPos] == 0);

                                            matr[matrWidth - 1, pRightLauncherPos] = pRightSupply[pRightSupplyPos];
                                            //krash fix hack so it fails silently if it fails
                                            try
                                            {
                                                pitch = 0.5f - (rand.Next(0, 10) / 10f);
                                                fxInstance = launch.Play(0.3f, pitch, 0f, false);
                                            }
                                            catch (Exception)
                                            { }
                                            pRightSupplyPos++;
                                            if (pRightSupplyPos > 999)
                                            {
                                                pRightSupplyPos = 0;
                                            }
                                        }

                                    }
                                }
                            }

                            //simple cpu thinking for player 2 in 1 player mode
                            if (players == 1 && pLeftGameOver == 0 && pRightGameOver == 0 && pRightReloadCount == 0)
                            {
                                delay--;
                                // Outside survival the CPU ignores its cooldown and acts every
                                // tick it is loaded. In survival it waits delay ticks, 40 at level
                                // 1 down to 0 at level 5.
                                if (delay < 1 || !survival)
                                {
                                    // The CPU moves one row per tick toward its target and
                                    // launches only when it is on that row.
                                    if (pRightLauncherPos != targetRow)
                                    {
                                        if (pRightLauncherPos > targetRow)
                                        {
                                            pRightLauncherPos--;
                                        }
                                        if (pRightLauncherPos < targetRow)
                                        {
                                            pRightLauncherPos++;
                                        }
                                        cpuPosWaiting = true;
                                    }
                                    else
                                    {
                                        if (pRightAddRowCount == addRowAt)
                                        {
                                            pRightAddRowCount = 0;
                                            //shift all blocks to the left if needed
                                            for (int y = 0; y < matrHeight; y++)
                                            {
                                                for (int x = 1; x < ((matrWidth / 2)); x++)
                                                {
                                                    matr[x - 1, y] = matr[x, y];
                                                }
                                            }
                                        }

                                        pRightAddRowCount++;
                                        pRightReloadCount = 1;
                                        // The CPU reload is 1 plus the number of empty cells in
                                        // the right half of its row, not the distance to the first
                                        // block.
                                        for (int i = (matrWidth / 2); i < matrWidth; i++)
                                        {
                                            if (matr[i, pRightLauncherPos] == 0)
                                            {
                                                pRightReloadCount++;
                                            }
                                        }
                                        matr[matrWidth - 1, targetRow] = pRightSupply[pRightSupplyPos];
                                        delay = difficulty;
                                        //krash fix hack so it fails silently if it fails
                                        try
                                        {
                                            pitch = 0.5f - (rand.Next(0, 10) / 10f);
                                            fxInstance = launch.Play(0.3f, pitch, 0f, false);
                                        }
                                        catch (Exception)
                                        { }
                                        pRightSupplyPos++;
                                        cpuPosWaiting = false;
                                        if (pRightSupplyPos > 999)
                                        {
                                            pRightSupplyPos = 0;
                                        }
                                    }
                                }
                            }
                        }

                        //snap launcher vs smooth vertical movement animation
                        if (pLeftLauncherPrevPos > pLeftLauncherPos)
                        {
                            pLeftLauncherAnim = animCount;
                        }
                        if (pLeftLauncherPrevPos < pLeftLauncherPos)
                        {
                            pLeftLauncherAnim = -animCount;
                        }
                        if (pLeftLauncherPrevPos == pLeftLauncherPos)
                        {
                            pLeftLauncherAnim = 0;
                        }

                        if (pRightLauncherPrevPos > pRightLauncherPos)
                        {
                            pRightLauncherAnim = animCount;
                        }
                        if (pRightLauncherPrevPos < pRightLauncherPos)
                        {
                            pRightLauncherAnim = -animCount;
                        }
                        if (pRightLauncherPrevPos == pRightLauncherPos)
                        {
                            pRightLauncherAnim = 0;
                        }
                    }
                }
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);

            // Reset every frame. Only the pause screen sets it to 128 while it draws.
            lightBox = 0;

            int c = 0;
            int x;
            int y;
            // Left at 0 here, so the background grid never shakes. The block loops set it per
            // side.
            int shakeOffset = 0;
            //draw intro screen
            if (gameState == 21 || gameState == 22)
            {
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
                if (fadeLevel < 255 && fadeLevel > 1)
                {
                    spriteBatch.Draw(introBG, Vector2.Zero, Color.White);
                }
                if (fadeLevel == 1)
                {
                    spriteBatch.Draw(pressstart, Vector2.Zero, Color.White);
                }
                spriteBatch.End();
            }

            if (gameState == 11) //highscores
            {
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
                spriteBatch.Draw(menuBG, Vector2.Zero, Color.Red);
                c = 0;
                // Only the top 10 of the table are shown.
                for (int i = 0; i < 10; i++)
                {
                    spriteBatch.DrawString(scoreFont, highscores[i].ToString("00000000") + "   " + highscorenames[i], new Vector2(200, 100 + (55 * i)), Color.White);
                }
                spriteBatch.End();
            }

            if (gameState == 0)
            {
                //title screen
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
                spriteBatch.Draw(menuBG, Vector2.Zero, Color.Purple);
                spriteBatch.Draw(title, Vector2.Zero, Color.White);
                if (menuPos == 0)
                {
                    spriteBatch.DrawString(scoreFont, "1P VS CPU", new Vector2(450, 250), Color.White);
                    spriteBatch.DrawString(scoreFont, "1P VS 2P", new Vector2(500, 310), Color.Purple);
                    spriteBatch.DrawString(scoreFont, "1P SURVIVAL", new Vector2(550, 370), Color.Purple);
                    spriteBatch.DrawString(scoreFont, "EXIT", new Vector2(600, 430), Color.Purple);
                    if (Guide.IsTrialMode)
                    {
                        spriteBatch.DrawString(scoreFont, "Unlock Full Game", new Vector2(300, 510), Color.Purple);
                    }
                }
                if (menuPos == 1)
                {
                    spriteBatch.DrawString(scoreFont, "1P VS CPU", new Vector2(450, 250), Color.Purple);
                    spriteBatch.DrawString(scoreFont, "1P VS 2P", new Vector2(500, 310), Color.White);
                    spriteBatch.DrawString(scoreFont, "1P SURVIVAL", new Vector2(550, 370), Color.Purple);
                    spriteBatch.DrawString(scoreFont, "EXIT", new Vector2(600, 430), Color.Purple);
                    if (Guide.IsTrialMode)
                    {
                        spriteBatch.DrawString(scoreFont, "Unlock Full Game", new Vector2(300, 510), Color.Purple);
                    }
                }
                if (menuPos == 2)
                {
                    spriteBatch.DrawString(scoreFont, "1P VS CPU", new Vector2(450, 250), Color.Purple);
                    spriteBatch.DrawString(scoreFont, "1P VS 2P", new Vector2(500, 310), Color.Purple);
                    spriteBatch.DrawString(scoreFont, "1P SURVIVAL", new Vector2(550, 370), Color.White);
                    spriteBatch.DrawString(scoreFont, "EXIT", new Vector2(600, 430), Color.Purple);
                    if (Guide.IsTrialMode)
                    {
                        spriteBatch.DrawString(scoreFont, "Unlock Full Game", new Vector2(300, 510), Color.Purple);
                    }
                }
                if (menuPos == 3)
                {
                    spriteBatch.DrawString(scoreFont, "1P VS CPU", new Vector2(450, 250), Color.Purple);
                    spriteBatch.DrawString(scoreFont, "1P VS 2P", new Vector2(500, 310), Color.Purple);
                    spriteBatch.DrawString(scoreFont, "1P SURVIVAL", new Vector2(550, 370), Color.Purple);
                    spriteBatch.DrawString(scoreFont, "EXIT", new Vector2(600, 430), Color.White);
                    if (Guide.IsTrialMode)
                    {
                        spriteBatch.DrawString(scoreFont, "Unlock Full Game", new Vector2(300, 510), Color.Purple);
                    }
                }

                if (menuPos == 4)
                {
                    spriteBatch.DrawString(scoreFont, "1P VS CPU", new Vector2(450, 250), Color.Purple);
                    spriteBatch.DrawString(scoreFont, "1P VS 2P", new Vector2(500, 310), Color.Purple);
                    spriteBatch.DrawString(scoreFont, "1P SURVIVAL", new Vector2(550, 370), Color.Purple);
                    spriteBatch.DrawString(scoreFont, "EXIT", new Vector2(600, 430), Color.Purple);
                    if (Guide.IsTrialMode)
                    {
                        spriteBatch.DrawString(scoreFont, "Unlock Full Game", new Vector2(300, 510), Color.White);
                    }
                }
                spriteBatch.End();
            }

            // Pause menu input lives in Draw because Update runs no logic in state 2. Up picks
            // continue, down picks quit.
            if (gameState == 2)
            {
                keyboardState = Keyboard.GetState();
                gamePad1State = GamePad.GetState(player1);

                if (keyboardState.IsKeyDown(Keys.Q) || gamePad1State.ThumbSticks.Left.Y > 0 || gamePad1State.DPad.Up == ButtonState.Pressed)
                {
                    quitstate = 0;
                }

                if (keyboardState.IsKeyDown(Keys.A) || gamePad1State.ThumbSticks.Left.Y < 0 || gamePad1State.DPad.Down == ButtonState.Pressed)
                {
                    quitstate = 1;
                }

                if (keyboardState.IsKeyDown(Keys.Z) || gamePad1State.Buttons.A == ButtonState.Pressed)
                {
                    if (quitstate == 1)
                    {
                        gameState = 0;
                        menudelay = 0;
                    }
                    if (quitstate == 0)
                    {
                        gameState = 1;
                    }
                }
            }

            if (gameState == 1 || gameState == 2 || gameState == 3)//DRAW GAME screen
            {
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
                if (background == 2)
                {
                    spriteBatch.Draw(bg2, Vector2.Zero, Color.White);
                }
                if (background == 3)
                {
                    spriteBatch.Draw(bg3, Vector2.Zero, Color.White);
                }
                if (background == 1)
                {
                    spriteBatch.Draw(bg4, Vector2.Zero, Color.White);
                }
                if (background == 0)
                {
                    spriteBatch.Draw(bg5, Vector2.Zero, Color.White);
                }
                if (!survival)
                {
                    spriteBatch.Draw(p1p2, Vector2.Zero, Color.White);
                }
                else
                {
                    spriteBatch.Draw(p1, Vector2.Zero, Color.White);
                }
                //current level
                if (!survival)
                {
                    // Outside survival this shows games won by each side. In survival pLeftGames
                    // starts at 1 and counts levels.
                    spriteBatch.DrawString(scoreFont, pLeftGames.ToString("00") + "/" + pRightGames.ToString("00"), new Vector2(490, 550), Color.Green);
                }
                else
                {
                    spriteBatch.DrawString(scoreFont, "Level " + pLeftGames.ToString("00"), new Vector2(420, 550), Color.Green);
                }

                //display scores
                if (pLeftGameOver == 0 && pRightGameOver == 0)
                {
                    if (!survival)
                    {
                        spriteBatch.DrawString(scoreFont, pLeftScore.ToString("00000000"), new Vector2(150, 100), Color.Red);
                        if (players == 2 && p2control == false)
                        {
                            spriteBatch.DrawString(scoreAlertFont, "PRESS START", new Vector2(680, 100), Color.White);
                        }
                        else
                        {
                            spriteBatch.DrawString(scoreFont, pRightScore.ToString("00000000"), new Vector2(680, 100), Color.Blue);
                        }
                    }
                    if (survival)
                    {
                        spriteBatch.DrawString(scoreFont, pLeftScore.ToString("00000000"), new Vector2(400, 100), Color.Red);
                    }
                }
                else
                {
                    //win screen
                    if (pLeftGameOver == 1)
                    {
                        //left lost
                        spriteBatch.DrawString(scoreFont, "Lose!", new Vector2(200, 100), Color.Red);
                    }
                    else
                    {
                        spriteBatch.DrawString(scoreFont, "Win!", new Vector2(200, 100), Color.Red);
                    }
                    if (!survival)
                    {
                        if (pRightGameOver == 1)
                        {
                            //right lost
                            spriteBatch.DrawString(scoreFont, "Lose!", new Vector2(720, 100), Color.Blue);
                        }
                        else
                        {
                            spriteBatch.DrawString(scoreFont, "Win!", new Vector2(720, 100), Color.Blue);
                        }
                    }
                }

                for (y = 0; y < matrHeight; y++)
                {
                    for (x = 1; x < matrWidth - 1; x++)
                    {
                        spriteBatch.Draw(dot, new Vector2((((displayWidth - (matrWidth * 32)) / 2) + (x * 32)), (shakeOffset + ((displayHeight - (matrHeight * 32)) / 2)) + (y * 32)),
                            null, (new Color(255, 255, 255, 32)));
                    }
                }

                //blocks
                for (y = 0; y < matrHeight; y++)
                {
                    // Glow pass drawn before the solid blocks so halos sit underneath. Each half
                    // shakes on its own: slowly one launch before its push and fast on the launch
                    // count that triggers it.
                    for (x = 0; x < matrWidth; x++)
                    {
                        //left board
                        shakeOffset = 0;
                        if (pLeftAddRowCount == addRowAt - 1)
                        {
                            shakeOffset = shakeOffsetSlow;
                        }
                        if (pLeftAddRowCount == addRowAt)
                        {
                            shakeOffset = shakeOffsetFast;
                        }
                        // Columns from the centre rightward slide toward +x, so their offset is
                        // added. Columns left of centre subtract it.
                        if (x > (matrWidth / 2) - 1)
                        {
                            drawBlockGlow(new Vector2((((displayWidth - (matrWidth * 32)) / 2) + (x * 32) + animatr[x, y]), shakeOffset + ((displayHeight - (matrHeight * 32)) / 2) + (y * 32)), matr[x, y]);
                        }

                        //right board
                        shakeOffset = 0;
                        if (pRightAddRowCount == addRowAt - 1)
                        {
                            shakeOffset = shakeOffsetSlow;
                        }
                        if (pRightAddRowCount == addRowAt)
                        {
                            shakeOffset = shakeOffsetFast;
                        }
                        if (x < matrWidth / 2)
                        {
                            drawBlockGlow(new Vector2((((displayWidth - (matrWidth * 32)) / 2) + (x * 32) - animatr[x, y]), shakeOffset + ((displayHeight - (matrHeight * 32)) / 2) + (y * 32)), matr[x, y]);
                        }
                    }
                }

                //board corners
                spriteBatch.Draw(corner, new Vector2((((displayWidth - (matrWidth * 32)) / 2) + (1 * 32)), ((displayHeight - (matrHeight * 32)) / 2) + ((matrHeight * 32) - 32)),
                    null, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
                spriteBatch.Draw(corner, new Vector2((((displayWidth - (matrWidth * 32)) / 2) + ((matrWidth - 2) * 32)), ((displayHeight - (matrHeight * 32)) / 2) + ((matrHeight * 32) - 32)),
                    null, Color.White, 0, Vector2.Zero, 1, SpriteEffects.FlipHorizontally, 0);
                spriteBatch.Draw(corner, new Vector2((((displayWidth - (matrWidth * 32)) / 2) + (1 * 32)), ((displayHeight - (matrHeight * 32)) / 2)), null,
                   Color.White, 0, Vector2.Zero, 1, SpriteEffects.FlipVertically, 0);
                spriteBatch.Draw(corner2, new Vector2((((displayWidth - (matrWidth * 32)) / 2) + ((matrWidth - 2) * 32)), ((displayHeight - (matrHeight * 32)) / 2)),
                    null, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
                for (y = 0; y < matrHeight; y++)
                {
                    for (x = 0; x < matrWidth; x++)
                    {
                        //left board
                        shakeOffset = 0;
                        if (pLeftAddRowCount == addRowAt - 1)
                        {
                            shakeOffset = shakeOffsetSlow;
                        }
                        if (pLeftAddRowCount == addRowAt)
                        {
                            shakeOffset = shakeOffsetFast;
                        }
                        // Unstable blocks (200 and up) go through drawBlockTrans, which strips the
                        // 200 before looking up the colour.
                        if (x > (matrWidth / 2) - 1)
                        {
                            if (matr[x, y] < 200)
                            {
                                drawBlock(new Vector2((((displayWidth - (matrWidth * 32)) / 2) + (x * 32) + animatr[x, y]), shakeOffset + ((displayHeight - (matrHeight * 32)) / 2) + (y * 32)), matr[x, y]);
                            }
                            else
                            {
                                drawBlockTrans(new Vector2((((displayWidth - (matrWidth * 32)) / 2) + (x * 32) + animatr[x, y]), shakeOffset + ((displayHeight - (matrHeight * 32)) / 2) + (y * 32)), matr[x, y]);
                            }
                            // Moving blocks leave a spark trail each frame, but only during play
                            // with the guide closed so the list does not grow while paused.
                            if (animatr[x, y] != 0 && gameState == 1 && Guide.IsVisible == false)
                            {

                                sparkList.Add(new Spark(sprk, new Vector2((((displayWidth - (matrWidth * 32)) / 2) + (x * 32) + 32) + 32, rand.Next(0, 32) + ((displayHeight - (matrHeight * 32)) / 2) + (y * 32)), new Point(5, 5),
                                getColor(matr[x, y]), rand.Next(45, 135), 1, Vector2.Zero, 0, 60, true));
                            }
                        }

                        //right board
                        shakeOffset = 0;
                        if (pRightAddRowCount == addRowAt - 1)
                        {
                            shakeOffset = shakeOffsetSlow;
                        }
                        if (pRightAddRowCount == addRowAt)
                        {
                            shakeOffset = shakeOffsetFast;
                        }
                        if (x < matrWidth / 2)
                        {
                            if (matr[x, y] < 200) //normal if less than 200
                            {
                                drawBlock(new Vector2((((displayWidth - (matrWidth * 32)) / 2) + (x * 32) - animatr[x, y]), shakeOffset + ((displayHeight - (matrHeight * 32)) / 2) + (y * 32)), matr[x, y]);
                            }
                            else
                            {
                                drawBlockTrans(new Vector2((((displayWidth - (matrWidth * 32)) / 2) + (x * 32) - animatr[x, y]), shakeOffset + ((displayHeight - (matrHeight * 32)) / 2) + (y * 32)), matr[x, y]);
                            }
                            if (animatr[x, y] != 0 && gameState == 1 && Guide.IsVisible == false)
                            {
                                sparkList.Add(new Spark(sprk, new Vector2((((displayWidth - (matrWidth * 32)) / 2) + (x * 32) - 32), rand.Next(0, 32) + ((displayHeight - (matrHeight * 32)) / 2) + (y * 32)), new Point(5, 5),
                                getColor(matr[x, y]), rand.Next(225, 315), 1, Vector2.Zero, 0, 60, true));
                            }
                        }
                    }
                }

                //display launchers as images at certain positions along Y
                spriteBatch.Draw(launcher, new Vector2(((displayWidth - (matrWidth * 32)) / 2), ((displayHeight - (matrHeight * 32)) / 2) + ((pLeftLauncherPos * 32) + pLeftLauncherAnim)),
                    null, Color.White, 0, new Vector2(34, 46), 1, SpriteEffects.None, 0);
                // The loaded block only shows on the launcher once reload has reached 0.
                if (pLeftReloadCount < 1)
                {
                    drawBlock(new Vector2(((displayWidth - (matrWidth * 32)) / 2), ((displayHeight - (matrHeight * 32)) / 2) + ((pLeftLauncherPos * 32) + pLeftLauncherAnim)), pLeftSupply[pLeftSupplyPos]);
                }
                spriteBatch.Draw(launcher, new Vector2((((displayWidth - (matrWidth * 32)) / 2) + ((matrWidth - 1) * 32)), ((displayHeight - (matrHeight * 32)) / 2) + ((pRightLauncherPos * 32) + pRightLauncherAnim)),
                        null, Color.White, 0, new Vector2(2, 46), 1, SpriteEffects.FlipHorizontally, 0);
                if (pRightReloadCount < 1)
                {
                    drawBlock(new Vector2((((displayWidth - (matrWidth * 32)) / 2) + ((matrWidth - 1) * 32)), ((displayHeight - (matrHeight * 32)) / 2) + ((pRightLauncherPos * 32) + pRightLauncherAnim)), pRightSupply[pRightSupplyPos]);

                }

                foreach (ScoreAlert s in scoreAlertList)
                {
                    // The text origin is scaled from the alert's position, so alerts further right
                    // or down are pulled further left or up.
                    spriteBatch.DrawString(scoreAlertFont, s.getValue(), s.position, s.color, 0, new Vector2((s.position.X / 64), (s.position.Y / 36)), s.getScale() / 4, SpriteEffects.None, 0);
                }

                //draw remaining lives left
                for (c = 0; c < pLeftLives; c++)
                {
                    spriteBatch.Draw(dot, new Vector2((150), (300) + (c * 50)), Color.White);
                }

                //draw remaining lives right
                if (!survival)
                {
                    for (c = 0; c < pRightLives; c++)
                    {
                        spriteBatch.Draw(dot, new Vector2((1100), (300) + (c * 50)), Color.White);
                    }
                }

                //draw next orbs 
                drawBlock(new Vector2(250, 570), pLeftSupply[(pLeftSupplyPos + 1) % 1000]);
                drawBlock(new Vector2(998, 570), pRightNext);

                //moves until a row is added
                for (c = 0; c < addRowAt; c++)
                {
                    drawMiniBlock(new Vector2(640 + (16 * c), 530), new Color(128, 128, 128, 128));
                    drawMiniBlock(new Vector2(624 - (16 * c), 530), new Color(128, 128, 128, 128));
                }

                for (c = 0; c < pLeftAddRowCount; c++)
                {
                    drawMiniBlock(new Vector2(640 + (16 * c), 530), Color.Red);
                }
                for (c = 0; c < pRightAddRowCount; c++)
                {
                    drawMiniBlock(new Vector2(624 - (16 * c), 530), Color.Blue);
                }

                spriteBatch.End();

                //sparks
                foreach (Spark s in sparkList)
                {
                    s.Draw(gameTime, spriteBatch);
                }

                if (gameState == 2)//pause game menu
                {
                    lightBox = 128;
                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
                    spriteBatch.Draw(fadeBG, Vector2.Zero, new Color(255, 255, 255, 200));
                    if (quitstate == 0)
                    {
                        spriteBatch.DrawString(scoreFont, "continue", new Vector2(450, 300), Color.White);
                        spriteBatch.DrawString(scoreFont, "quit", new Vector2(500, 360), Color.Purple);
                    }
                    else
                    {
                        spriteBatch.DrawString(scoreFont, "continue", new Vector2(450, 300), Color.Purple);
                        spriteBatch.DrawString(scoreFont, "quit", new Vector2(500, 360), Color.White);
                    }
                    spriteBatch.End();
                }

                if (gameState == 3)//game over screen
                {
                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
                    spriteBatch.Draw(fadeBG, Vector2.Zero, new Color(255, 255, 255, 200));
                    spriteBatch.DrawString(scoreFont, "Game Over", new Vector2(400, 280), Color.White);
                    if (!survival)
                    {
                        if (pLeftLives == 0)
                        {

                            spriteBatch.DrawString(scoreFont, "P2 Wins", new Vector2(400, 350), Color.Blue);
                        }

                        if (pRightLives == 0)
                        {

                            spriteBatch.DrawString(scoreFont, "P1 Wins", new Vector2(400, 350), Color.Red);
                        }
                    }
                    spriteBatch.End();
                }
                base.Draw(gameTime);
            }

            if (gameState == 6 || gameState == 7 || gameState == 8)
            {
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
                spriteBatch.Draw(startscreen, Vector2.Zero, Color.White);
                spriteBatch.End();
            }

            if (gameState == 77 || gameState == 78)
            {
                spriteBatch.Begin();

                spriteBatch.Draw(unlock, Vector2.Zero, Color.White);

                spriteBatch.End();
            }

            {	// fadeLevel always 1-255 so always draw something on screen

                Color fadeColor = Color.White;
                fadeColor.A = (byte)fadeLevel;
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.FrontToBack, SaveStateMode.None);
                spriteBatch.Draw(fadeBG, Vector2.Zero, fadeColor);
                spriteBatch.End();
            }
        }

        /// <summary>
        /// Codes 1 to 10 map to fixed colours, with 10 a half-transparent white. 11 and 12 are dark
        /// gray, 0 is white and anything else is black. Callers skip 0 before drawing.
        /// </summary>
        public Color getColor(byte blocktype)
        {
            Color colour = Color.White;
            if (blocktype != 0)
            {
                colour = Color.Black;
                if (blocktype == 1)
                {
                    colour = Color.Red;
                }
                if (blocktype == 2)
                {
                    colour = new Color(32, 255, 32);
                }
                if (blocktype == 3)
                {
                    colour = Color.Blue;
                }
                if (blocktype == 4)
                {
                    colour = Color.Yellow;
                }
                if (blocktype == 5)
                {
                    colour = Color.Cyan;
                }
                if (blocktype == 6)
                {
                    colour = Color.Magenta;
                }
                if (blocktype == 7)
                {
                    colour = Color.Orange;
                }
                if (blocktype == 8)
                {
                    colour = Color.Brown;
                }
                if (blocktype == 9)
                {
                    colour = Color.Pink;
                }
                if (blocktype == 10)
                {
                    colour = new Color(255, 255, 255, 128);
                }
                if (blocktype == 11)
                {
                    colour = Color.DarkGray;
                }
                if (blocktype == 12)
                {
                    colour = Color.DarkGray;
                }
            }
            return colour;
        }

        public void drawBlockGlow(Vector2 pos, byte blocktype)//position and blocktype to use for colour
        {

            if (blocktype != 0)
            {
                Color colour = getColor(blocktype);
                // The glow sprite is centred on the block's top-left corner by the 48-pixel
                // origin, so it spills around the cell.
                spriteBatch.Draw(blockglow, pos, null, colour, 0, new Vector2(32 + 16, 32 + 16), 1, SpriteEffects.None, 0);
            }
        }

        public void drawBlock(Vector2 pos, byte blocktype)//position and blocktype to use for colour
        {

            if (blocktype != 0)
            {
                Color colour = getColor(blocktype);
                spriteBatch.Draw(dot, pos, null, colour);
            }
        }

        public void drawBlockTrans(Vector2 pos, byte blocktype)//position and blocktype to use for colour
        {
            // Byte arithmetic, so a code of 205 becomes 5. Below 200 it would wrap.
            blocktype = (byte)(blocktype - 200);
            if (blocktype != 0)
            {
                Color colour = getColor(blocktype);
                colour.A = 64; //makes it mostly transparent
                spriteBatch.Draw(dot, pos, null, colour);
            }
        }

        public void drawMiniBlock(Vector2 pos, Color color)
        {
            spriteBatch.Draw(miniblock, pos, null, color);
        }

        public void startGame()
        {
            p2control = false;
            cpuPosWaiting = false;
            // 255 never equals a real level, so the first nextLevel always builds a fresh board.
            prevlevel = 255; //to trick it to a new level straight away
            background = 0;
            levelmusic = 0;
            quitstate = 0;
            level = 1;
            if (!survival)
            {
                pLeftGames = 0;
            }
            else
            {
                pLeftGames = 1;
            }
            pRightGames = 0;
            quitCount = 0;
            animCount = 0;
            pLeftScore = 0;
            pRightScore = 0;
            pLeftForceLaunchCount = 0;
            pRightForceLaunchCount = 0;
            gameOverNextLevCount = 0;
            preGameCount = 0;
            pLeftScoreMult = 0;
            pRightScoreMult = 0;
            pLeftReloadCount = 0;
            pRightReloadCount = 0;
            pLeftAddRowCount = 0;
            pRightAddRowCount = 0;
            pRightReload = false;
            pLeftReload = false;
            pLeftLives = 3;
            pRightLives = 3;
            if (survival)
            {
                // 255 lives means the CPU side never runs out in survival, so the run ends only
                // when the player's lives reach 0.
                pRightLives = 255; //so the right side never loses
                pLeftLives = 3;
            }
            pLeftGameOver = 0;
            pRightGameOver = 0;
        }

        public bool checkTrial()
        {
            return Guide.IsTrialMode;
        }

        public void nextLevel()
        {
            fadeLevel = 255;

            // difficulty is (5 - level) * 10: 40 at level 1, 0 at level 5. From level 6 it keeps
            // the last value.
            if (level < 6)
            {
                difficulty = 5 - level;
                difficulty = difficulty * 10;
            }

            //mostly for survival mode where 255 lives is on perm
            if (pRightGameOver == 1)
            {
                pLeftGames++;
                if (!survival)
                {
                    pRightLives--;
                    pLeftLives++;
                }
            }

            if (pLeftGameOver == 1)
            {
                pRightGames++;
                pLeftLives--;
                pRightLives++;
            }

            // When either side runs out, both scores go into the table. The scan stops at the
            // first of slots 0 to 19 holding a higher score, and entries below it shift down one.
            if (pLeftLives == 0 || pRightLives == 0)
            {
                int i = 20;
                do
                {
                    // Example: with 500, 300, 100 in slots 0 to 2 and zeros below, a 200 stops at
                    // i = 2. Slots 2 to 19 move down and 200 goes into slot 2.
                    if (pLeftScore < highscores[i - 1]) { break; }
                    i--;
                } while (i > 0);

                for (int counter = 20; counter > i; counter--)
                {
                    highscores[counter] = highscores[counter - 1];
                    highscorenames[counter] = highscorenames[counter - 1];
                }

                highscores[i] = pLeftScore;
                highscorenames[i] = "P1";

                i = 20;
                do
                {
                    if (pRightScore < highscores[i - 1]) { break; }
                    i--;
                } while (i > 0);

                for (int counter = 20; counter > i; counter--)
                {
                    highscores[counter] = highscores[counter - 1];
                    highscorenames[counter] = highscorenames[counter - 1];
                }

                highscores[i] = pRightScore;
                if (players == 1)
                {
                    highscorenames[i] = "CPU";
                }
                else
                {
                    highscorenames[i] = "P2";
                }

                fadeLevel = 0;
                gameState = 3;
            }

            // Round setup only runs while both sides still have lives. It also resets addRowAt to
            // 20 and the force timer to 100.
            if (pLeftLives > 0 && pRightLives > 0)
            {
                cpuPosWaiting = false;
                preGameCount = 100;
                addRowAt = 20;
                forceLaunchAt = 100;
                shakeOffsetSlow = 0;
                shakeOffsetFast = 0;
                gameOverNextLevCount = 600;
                pLeftForceLaunchCount = 0;
                pRightForceLaunchCount = 0;
                pLeftScoreMult = 0;
                pRightScoreMult = 0;
                pLeftReloadCount = 0;
                pRightReloadCount = 0;
                pLeftAddRowCount = 0;
                pRightAddRowCount = 0;
                pLeftGameOver = 0;
                pRightGameOver = 0;
                pLeftReload = false;
                pRightReload = false;
                animCount = 0;

                // The board size and colours change only on a new level. A replay keeps the
                // current layout.
                if (level != prevlevel)
                {
                    if (level == 1)
                    {
                        matrWidth = 24;
                        matrHeight = 10;
                        numberOfOrbs = 4;
                        startOrb = 1; //we never want white orbs
                    }
                    if (level > 1)
                    {
                        // Width is even, 10 to 24, so the two halves and the wall columns match.
                        // Height is 4, 6, 8 or 10, which the two-row wall loop needs.
                        matrWidth = rand.Next(5, 13) * 2;
                        matrHeight = rand.Next(2, 6) * 2; //between 4, 6, 8, 10
                        numberOfOrbs = rand.Next(3, 10);
                        // startOrb is at most 9 - numberOfOrbs, so colours fall in 1 to 8 and
                        // never reach code 10 or the wall codes.
                        startOrb = rand.Next(1, 10 - numberOfOrbs); //we never want white orbs
                    }
                }

                //music 
                if (playing != 2)
                {
                    MediaPlayer.Stop();
                    MediaPlayer.IsRepeating = true;
                    // levelmusic switches between the two level tracks only on a new level. A
                    // replayed level keeps its track.
                    if (prevlevel != level) //must be a new level to change music
                    {
                        levelmusic++;
                    }
                    if (levelmusic > 2)
                    {
                        levelmusic = 1;
                    }
                    if (levelmusic == 1)
                    {
                        MediaPlayer.Play(level1mus);
                    }
                    if (levelmusic == 2)
                    {
                        MediaPlayer.Play(level2mus);
                    }
                    playing = 2;
                }
                prevlevel = level;

                //clear board
                for (int x = 0; x < 30; x++)
                {
                    for (int y = 0; y < 15; y++)
                    {
                        matr[x, y] = 0; //not visible
                        animatr[x, y] = 0;
                    }
                }

                //draw walls
                for (int y = 0; y < matrHeight; y += 2)
                {
                    matr[matrWidth / 2, y] = 11; //instablock
                    matr[matrWidth / 2, y + 1] = 12; //unmoveblock
                    matr[(matrWidth / 2) - 1, y] = 12;
                    matr[(matrWidth / 2) - 1, y + 1] = 11;
                }

                pLeftSupplyPos = 0;
                pRightSupplyPos = 0;
                for (int i = 0; i < 1000; i++)
                {
                    int j = rand.Next(startOrb, startOrb + numberOfOrbs);
                    pLeftSupply[i] = (byte)j;
                    pRightSupply[i] = (byte)j;
                }

                pLeftLauncherPos = (matrHeight / 2) - 1;
                pRightLauncherPos = (matrHeight / 2) - 1;
                // The right preview is cached and refreshed from pRightSupplyPos + 1 on reload.
                // The left one is read fresh each frame.
                pRightNext = pRightSupply[pRightSupplyPos + 1];

                // In trial mode, reaching level 3 jumps to the unlock screen.
                if (checkTrial() && level > 2)
                {
                    gameState = 77;
                }
            }
        }

        /// <summary>
        /// Scans the left half from just outside the wall toward the edge. A colour block that is
        /// resting against something (a filled cell nearer the centre) is matched when two or more
        /// like neighbours touch it. Vertical neighbours only count if they are resting too.
        /// </summary>
        private void updatePLeft()
        {
            int changeMade = 0;
            byte oldType;
            int y;
            //for all matches left side
            for (y = 0; y < matrHeight; y++)
            {
                for (int x = matrWidth / 2 - 2; x > -1; x--)
                {
                    changeMade = 0;
                    // Codes 10 and up, which includes wall blocks, 99 and unstable blocks, never
                    // start a match.
                    if (matr[x, y] != 0 && matr[x, y] < 10) //ignore special blocks
                    {
                        changeMade = 0;

                        if (matr[x + 1, y] != 0)
                        {
                            oldType = matr[x, y];

                            if (x + 1 < matrWidth && matr[x + 1, y] == oldType)
                            {
                                changeMade++;
                            }

                            if (x - 1 > -1 && matr[x - 1, y] == oldType)
                            {
                                changeMade++;
                            }

                            if (y + 1 < matrHeight && matr[x, y + 1] == oldType && matr[x + 1, y + 1] != 0)
                            {
                                changeMade++;
                            }
                            if (y - 1 > -1 && matr[x, y - 1] == oldType && matr[x + 1, y - 1] != 0)
                            {
                                changeMade++;
                            }

                            if (changeMade > 1)
                            {
                                clrmatr[x, y] = matr[x, y];
                                matr[x, y] = 99;
                                // Marks the seed as 99, then spreads the mark to touching blocks
                                // of that colour and clears them.
                                removeTouchingPLeft(oldType);
                            }
                        }
                    }
                }
            }

            // Reload stays true only if no block moves this pass, so the side counts as settled
            // only then.
            pLeftReload = true;

            //gravity left side
            changeMade = 0;
            for (y = 0; y < matrHeight; y++)
            {
                // Each block moves at most one cell per tick toward the centre. Its slide offset
                // is set to 32 so it animates across.
                for (int x = matrWidth / 2 - 2; x > -1; x--)
                {
                    if (matr[x, y] != 0 && matr[x + 1, y] == 0)
                    {
                        matr[x + 1, y] = matr[x, y];
                        animatr[x + 1, y] = 32;
                        matr[x, y] = 0;
                        pLeftReload = false;
                    }
                }
            }
        }

        /// <summary>
        /// Spreads the 99 mark across touching blocks of the same colour, one step per pass. Eight
        /// passes bound how far a group can spread in one tick. Only resting blocks are marked.
        /// </summary>
        private void removeTouchingPLeft(byte orb)
        {
            int col;
            int y;
            for (int times = 0; times < 8; times++) //8 times so all removal is done in parts
            {
                // y starts at matrHeight, one row below the board, and reads an empty cell there,
                // which the 15-row array allows.
                for (y = matrHeight; y > -1; y--)
                {
                    for (col = 0; col < matrWidth - 1; col++)
                    {
                        if (matr[col, y] == orb && matr[col + 1, y] != 0) //check if row is orb and if its touching a block
                        {
                            if (col + 1 < matrWidth && matr[col + 1, y] == 99)
                            {
                                clrmatr[col, y] = matr[col, y];
                                matr[col, y] = 99;
                            }

                            if (col - 1 > -1 && matr[col - 1, y] == 99)
                            {
                                clrmatr[col, y] = matr[col, y];
                                matr[col, y] = 99;
                            }
                            if (y + 1 < matrHeight && matr[col, y + 1] == 99)
                            {
                                clrmatr[col, y] = matr[col, y];
                                matr[col, y] = 99;
                            }

                            if (y - 1 > -1 && matr[col, y - 1] == 99)
                            {
                                clrmatr[col, y] = matr[col, y];
                                matr[col, y] = 99;
                            }
                        }
                    }
                }
            }

            //blast all 99 blocks
            int count = 0;
            int row;
            int rndrow;

            int tempx = 0;
            int tempy = 0;
            for (y = matrHeight; y > -1; y--)
            {
                // The blast walks from just outside the wall toward the left edge only. Blocks
                // marked with 99 beyond that range stay as they are.
                col = (matrWidth / 2) - 2;
                for (; col > -1; col--)
                {
                    if (matr[col, y] == 99)
                    {
                        count++;
                        tempx = col;
                        tempy = y;
                        // Every removed block after the first drops an unstable block of a level
                        // colour onto the far edge of a random opponent row, if the cell beside
                        // the edge is empty.
                        if (count > 1)	//if one orb were not here
                        {
                            rndrow = rand.Next(0, matrHeight);

                            if (matr[matrWidth - 2, rndrow] == 0)
                            {
                                matr[(matrWidth) - 1, rndrow] = (byte)(rand.Next(startOrb, startOrb + numberOfOrbs) + 200);
                            }
                        }

                        for (row = 0; row < 8; row++)
                        {
                            sparkList.Add(new Spark(dot, new Vector2((((displayWidth - (matrWidth * 32)) / 2) + (col * 32) + 32), row + ((displayHeight - (matrHeight * 32)) / 2) + (y * 32)), new Point(32, 32),
                            getColor(clrmatr[col, y]), rand.Next(0, 360), 6, Vector2.Zero, 0, 100, false));
                        }

                        killOrb(col, y);
                        // The multiplier goes up 2 per removed block and drops 1 per tick. Example
                        // from 0: the first block scores 1 * 10 * 2 = 20 and the second 2 * 10 * 4
                        // = 80.
                        pLeftScoreMult = pLeftScoreMult + 2;
                        if (pLeftGameOver == 0 && pRightGameOver == 0) //get points only while game running
                        {
                            pLeftScore = pLeftScore + (count * (10 * pLeftScoreMult));
                        }
                    }
                }
            }

            // The sound and score alert appear only for three or more blocks. The alert shows just
            // the last block's share.
            if (count > 2)
            {
                //krash fix hack so it fails silently if it fails
                try
                {
                    pitch = 1 - (rand.Next(0, 20) / 10f);
                    fxInstance = explode.Play(1f, pitch, 0f, false);
                }
                catch (Exception)
                { }
                long displayScore = count * (10 * pLeftScoreMult);
                scoreAlertList.Add(new ScoreAlert(displayScore.ToString(), new Vector2((((displayWidth - (matrWidth * 32)) / 2) + (tempx * 32)), (((displayHeight - (matrHeight * 32)) / 2) + (tempy * 32))), new Point(0, 0), Color.Red, 0, 0, Vector2.Zero, 0, 60));
            }
        }

        /// <summary>
        /// Mirror of updatePLeft for the right half, scanning from just outside the wall toward the
        /// right edge.
        /// </summary>
        private void updatePRight()
        {
            byte oldType;
            int y;
            int x;
            int changeMade = 0;
            for (y = 0; y < matrHeight; y++)
            {
                for (x = (matrWidth / 2) + 1; x < matrWidth; x++)
                {
                    //dont blast one orb piles
                    changeMade = 0;

                    if (matr[x, y] != 0 && matr[x, y] < 10 && matr[x - 1, y] != 0)
                    {
                        oldType = matr[x, y];

                        if (x + 1 < matrWidth && matr[x + 1, y] == oldType)
                        {
                            changeMade++;
                        }

                        if (x - 1 > -1 && matr[x - 1, y] == oldType)
                        {
                            changeMade++;
                        }

                        if (y + 1 < matrHeight && matr[x, y + 1] == oldType && matr[x - 1, y + 1] != 0)
                        {
                            changeMade++;
                        }
                        if (y - 1 > -1 && matr[x, y - 1] == oldType && matr[x - 1, y - 1] != 0)
                        {
                            changeMade++;
                        }

                        if (changeMade > 1)
                        {
                            clrmatr[x, y] = matr[x, y];
                            matr[x, y] = 99;
                            removeTouchingPRight(oldType);
                        }
                    }
                }
            }


            //gravity right side
            changeMade = 0;

            pRightReload = true;
            for (y = 0; y < matrHeight; y++)
            {
                for (x = (matrWidth / 2) + 1; x < matrWidth; x++)
                {
                    if (matr[x, y] != 0 && matr[x - 1, y] == 0)
                    {
                        matr[x - 1, y] = matr[x, y];
                        animatr[x - 1, y] = 32;
                        matr[x, y] = 0;
                        pRightReload = false;
                    }
                }
            }
        }

        private void removeTouchingPRight(byte orb)
        {
            int col;
            int y;
            for (int times = 0; times < 8; times++) //8 times so all removal is done in parts
            {
                for (y = matrHeight; y > -1; y--)
                {
                    // This spreads over every column from just past the wall to the right edge.
                    for (col = (matrWidth / 2) + 1; col < matrWidth; col++)
                    {
                        if (matr[col, y] == orb && matr[col - 1, y] != 0) //check if row is orb and if its touching a block
                        {
                            if (col + 1 < matrWidth && matr[col + 1, y] == 99)
                            {
                                clrmatr[col, y] = matr[col, y];
                                matr[col, y] = 99;
                            }

                            if (col - 1 > -1 && matr[col - 1, y] == 99)
                            {
                                clrmatr[col, y] = matr[col, y];
                                matr[col, y] = 99;
                            }
                            if (y + 1 < matrHeight && matr[col, y + 1] == 99)
                            {
                                clrmatr[col, y] = matr[col, y];
                                matr[col, y] = 99;
                            }

                            if (y - 1 > -1 && matr[col, y - 1] == 99)
                            {
                                clrmatr[col, y] = matr[col, y];
                                matr[col, y] = 99;
                            }
                        }
                    }
                }
            }

            //blast all 99 blocks
            int count = 0;
            int row;
            int rndrow;

            int tempx = 0; //to get the score point
            int tempy = 0;
            for (y = matrHeight; y > -1; y--)
            {
                col = (matrWidth / 2) + 1;
                for (; col < matrWidth; col++)
                {
                    if (matr[col, y] == 99)
                    {
                        count++;
                        tempx = col;
                        tempy = y;

                        if (count > 1) //if one orb were not here
                        {
                            rndrow = rand.Next(0, matrHeight);

                            // Right-side clears send unstable blocks to the left edge, at column
                            // 0.
                            if (matr[1, rndrow] == 0)
                            {
                                matr[0, rndrow] = (byte)(rand.Next(startOrb, startOrb + numberOfOrbs) + 200);
                            }
                        }

                        for (row = 0; row < 8; row++)
                        {
                            sparkList.Add(new Spark(dot, new Vector2(((displayWidth - (matrWidth * 32)) / 2) + (col * 32) + 32, row + ((displayHeight - (matrHeight * 32)) / 2) + (y * 32)), new Point(32, 32),
                            getColor(clrmatr[col, y]), rand.Next(0, 360), 6, Vector2.Zero, 0, 100, false));
                        }

                        killOrb(col, y);
                        pRightScoreMult = pRightScoreMult + 2;
                        // In survival the CPU side earns no points.
                        if (pLeftGameOver == 0 && pRightGameOver == 0 && !survival) //get points only while game running
                        {
                            pRightScore = pRightScore + (count * (10 * pRightScoreMult));
                        }
                    }
                }
            }

            if (count > 2)
            {
                long displayScore = count * (10 * pRightScoreMult);
                scoreAlertList.Add(new ScoreAlert(displayScore.ToString(), new Vector2((((displayWidth - (matrWidth * 32)) / 2) + (tempx * 32) + 32), (((displayHeight - (matrHeight * 32)) / 2) + (tempy * 32))), new Point(0, 0), Color.Red, 0, 0, Vector2.Zero, 0, 60));
                //krash fix hack so it fails silently if it fails
                try
                {
                    pitch = 1 - (rand.Next(0, 20) / 10f);
                    fxInstance = explode.Play(1f, pitch, 0f, false);
                }
                catch (Exception)
                { }
            }
        }

        private void killOrb(int x, int y)
        {
            matr[x, y] = 0;
        }

        /// <summary>
        /// Scores each right-half row for the CPU: +1 for each empty cell, and +5 per same-colour
        /// link for an empty cell resting against a settled block. Ties keep the earliest row,
        /// starting from a random one.
        /// </summary>
        private void cpuTurn()
        {
            //target launch row
            int[] rowRatings = new int[matrHeight];
            // The random start row never picks the last row because the upper bound is exclusive.
            targetRow = rand.Next(0, matrHeight - 1);
            int x;
            int y;

            for (int row = 0; row < matrHeight; row++)
            {
                rowRatings[row] = 0;
                for (x = matrWidth / 2; x < matrWidth - 1; x++)
                {
                    if (matr[x, row] == 0)
                    {
                        rowRatings[row]++;

                        if (matr[x - 1, row] != 0 && animatr[x - 1, row] == 0) //next is not reloading
                        {


                            byte isConnect = 0;
                            if (isConnected(x, row, pRightSupply[pRightSupplyPos]) > 0)
                            {
                                isConnect = isConnected(x, row, pRightSupply[pRightSupplyPos]);
                                // The bonus is cast to byte before it is added, so a large link
                                // count wraps modulo 256.
                                rowRatings[row] += (byte)(5 * isConnected(x, row, pRightSupply[pRightSupplyPos]));
                            }
                            // When the next block differs and fits this cell better, the current
                            // block's bonus is taken back, which leaves that cell for the next
                            // launch.
                            if (pRightSupply[pRightSupplyPos] != pRightSupply[(pRightSupplyPos + 1) % 1000] && isConnected(x, row, pRightSupply[(pRightSupplyPos + 1) % 1000]) > isConnect) //but not the next orb
                            {
                                rowRatings[row] -= (byte)(5 * isConnected(x, row, pRightSupply[pRightSupplyPos]));
                            }
                            //net effect
                            //if 1 is the same as 2 offset on the big connector
                            //if 2 is different left it for later

                        }
                    }
                }
            }

            for (y = 0; y < matrHeight; y++)
            {
                if (rowRatings[y] > rowRatings[targetRow])
                {
                    targetRow = y;
                }
            }
        }

        /// <summary>
        /// Counts same-colour neighbours plus each neighbour's own same-colour neighbours, two
        /// steps deep. The origin cell counts back when it has the same colour. The mx &gt; 1 check
        /// keeps column 0 out of the count.
        /// </summary>
        private byte isConnected(int mx, int my, int col) //ONLY CHECKS RIGHT SIDE!!
        {
            byte connections = 0;
            if (mx > 1 && matr[mx - 1, my] == col) //Check to the left 
            {
                connections++;//is the same so part of this group
                connections = (byte)(connections + (countDirectConnections(mx - 1, my, col)));
            }
            if (mx < matrWidth - 1 && matr[mx + 1, my] == col) //Check to the right
            {
                connections++;
                connections = (byte)(connections + countDirectConnections(mx + 1, my, col));
            }
            if (my > 0 && matr[mx, my - 1] == col) //Check up
            {
                connections++;
                connections = (byte)(connections + countDirectConnections(mx, my - 1, col));
            }
            if (my < matrHeight - 1 && matr[mx, my + 1] == col) //check down
            {
                connections++;
                connections = (byte)(connections + countDirectConnections(mx, my + 1, col));
            }
            return connections;
        }

        private byte countDirectConnections(int mx, int my, int col) //ONLY CHECKS RIGHT SIDE!!
        {
            byte connections = 0;

            if (mx > 1 && matr[mx - 1, my] == col) //Check to the left 
            {
                connections++;
            }
            if (mx < matrWidth - 1 && matr[mx + 1, my] == col) //Check to the right
            {
                connections++;
            }
            if (my > 0 && matr[mx, my - 1] == col) //Check up
            {
                connections++;
            }
            if (my < matrHeight - 1 && matr[mx, my + 1] == col) //check down
            {
                connections++;
            }


            return connections;
        }

        /// <summary>
        /// Picks the row where a cell matching the current block sits closest to the centre, or
        /// beside such a cell.
        /// </summary>
        private void cpuTurnNearestMatch()
        {
            int x;
            int y;
            int row = 999; //have furthest row
            targetRow = rand.Next(0, matrHeight);
            for (y = matrHeight - 1; y > -1; y--)
            {
                for (x = matrWidth / 2; x < matrWidth - 1; x++)
                {
                    if ((matr[x, y] != 0 && matr[x + 1, y] == 0) || (matr[x, y] == 0 && x == (matrWidth / 2)))
                    {
                        if (y > 0 && matr[x, y - 1] == pRightSupply[pRightSupplyPos] && x < row)
                        {
                            row = x;
                            targetRow = y;
                        }
                        if (y < matrHeight - 1 && matr[x, y + 1] == pRightSupply[pRightSupplyPos] && x < row)
                        {
                            row = x;
                            targetRow = y;
                        }
                        if (matr[x, y] == pRightSupply[pRightSupplyPos] && x < row)
                        {
                            row = x;
                            targetRow = y;
                        }
                    }
                }
            }
        }
    }
}
