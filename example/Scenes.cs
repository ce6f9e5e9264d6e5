/*
 * Builds each scene's objects in code when Build is called with a scene name. Every builder
 * creates its objects under roots that start inactive, sets the fields and children its components
 * need, and calls ActivateRoots last. Activation then wakes the roots in the order they were made.
 * The roots list is the only shared state; it holds the roots made since the last activation.
 * Level puts together the kernel with its component and system services, the UI objects they are
 * wired to, a path graph and the map entities linked to it. Map, MainMenu and Credits build the
 * windows and named objects their components use.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using uFrame.Kernel;
using GartaLin;
using GartaLin.Classes;
using GartaLin.Classes.Path;
using GartaLin.Components;
using GartaLin.Services;
using Assets.Game.Components;
using SelvoLio;

namespace GartaLin.Example
{
    /// <summary>
    /// The scenes, built in code as Unity would load them (scenes are not written; art is blank).
    /// The camera shows 1920x1080 pixels as 17.8x10 world units, 108 pixels a unit, (0, 0) in the
    /// middle of the screen.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// Roots waiting for activation. Each builder must end with ActivateRoots, or its roots
        /// would wait and be activated by the next scene's builder.
        /// </summary>
        private static readonly List<GameObject> roots = new List<GameObject>();

        public static void Build(string scene)
        {
            // Any name starting with "level" builds the same level, for example "level3". A name
            // matching no branch builds nothing.
            if (scene.StartsWith("level"))
            {
                Level();
            }
            else if (scene == UIGlobalMapWindow.GetMapScene())
            {
                Map();
            }
            else if (scene == "credits")
            {
                Credits();
            }
            else if (scene == "mainmenu")
            {
                MainMenu();
            }
        }

        /// <summary>
        /// Objects are built inactive under inactive roots, so each Awake runs once its fields are
        /// set, when the roots are activated in order.
        /// </summary>
        private static GameObject Root(string name, float x = 0, float y = 0, bool ui = false)
        {
            // Deactivated before any caller adds components, so AddComponent on it does not run
            // Awake until ActivateRoots.
            var go = Make(name, null, x, y, ui);
            go.SetActive(false);
            roots.Add(go);
            return go;
        }

        private static void ActivateRoots()
        {
            foreach (var root in roots)
            {
                // Roots wake in insertion order, so in Level the kernel root, made near the end,
                // wakes after the UI and map roots made before it.
                root.SetActive(true);
            }
            // Cleared so the next scene's builder starts with no pending roots.
            roots.Clear();
        }

        private static GameObject Make(string name, Transform parent, float x = 0, float y = 0, bool ui = false)
        {
            // UI objects are created with a RectTransform so builders can set layout fields such
            // as sizeDelta.
            var go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
            // With a null parent the object sits at the scene's top level, where its local
            // position is also its world position.
            go.transform.SetParent(parent);
            go.transform.localPosition = new Vector3(x, y, 0);
            return go;
        }

        private static Text Label(string name, Transform parent)
        {
            return Make(name, parent, 0, 0, true).AddComponent<Text>();
        }

        private static Button Btn(string name, Transform parent, UnityAction onClick = null)
        {
            // With no parent the button becomes its own inactive root, so the standalone command
            // buttons wake with the rest of the scene.
            var button = (parent == null ? Root(name, 0, 0, true) : Make(name, parent, 0, 0, true)).AddComponent<Button>();
            if (onClick != null)
            {
                button.onClick.AddListener(onClick);
            }
            return button;
        }

        private static void Camera()
        {
            var camera = Root("main-camera");
            // The MainCamera tag is what Unity's Camera.main looks up. The camera sits at z = -10,
            // facing the origin where the scene's content lies.
            camera.tag = "MainCamera";
            camera.transform.position = new Vector3(0, 0, -10);
            camera.AddComponent<Camera>();
            // The Blur effect is present on the camera but starts disabled.
            camera.AddComponent<Blur>().enabled = false;
        }

        /// <summary>
        /// The first scene: the preloader with its panel and fader, and the kept platform services.
        /// </summary>
        public static void Preloader()
        {
            var preloader = Root("preloader");
            var panel = Make("preloader-panel", preloader.transform, 0, 0, true);
            panel.AddComponent<CanvasGroup>();
            Make("preloader-progress-front", panel.transform, 0, 0, true).AddComponent<Image>();
            Label("preloader-hint", panel.transform);
            Make("preloader-fade", preloader.transform, 0, 0, true).AddComponent<Image>();
            // The services are added after the panel and fade children exist. They all wake
            // together when the root activates.
            preloader.AddComponent<PurchaseService>();
            preloader.AddComponent<SocialPlatformService>();
            preloader.AddComponent<PreloaderService>();
            ActivateRoots();
        }

        /// <summary>
        /// Each map entity gets a sprite renderer and a 2D collider before its entity component.
        /// When a path point is given, the point links back to the object.
        /// </summary>
        private static T MapObject<T>(string name, string guid, float x, float y, PathPoint point) where T : MapEntity
        {
            var go = Root(name, x, y);
            go.AddComponent<SpriteRenderer>();
            go.AddComponent<BoxCollider2D>();
            var entity = go.AddComponent<T>();
            // The id is the object's name, so "rock" is both the name used to find the object and
            // the entity's id.
            entity.id = name;
            entity.guid = guid;
            if (point != null)
            {
                point.linkedObject = go;
            }
            return entity;
        }

        /// <summary>
        /// A level: the kernel and its services, the UI they look up, and the map: the workers'
        /// house, rocks blocking the road to a sawmill, a bush off the road and a puzzle piece.
        /// </summary>
        public static void Level()
        {
            Camera();
            Root("scene").AddComponent<Scene>();

            var hint = Root("ui-hint", 0, 0, true);
            // The hint panel is 3 by 2 units.
            hint.GetComponent<RectTransform>().sizeDelta = new Vector2(3, 2);
            hint.AddComponent<CanvasGroup>();
            Label("header", hint.transform);
            Label("description", hint.transform);
            var container = Make("container", hint.transform, 0, 0, true);
            // Builds four rows, each with one label and three slots. The label is named after its
            // row plus "-text", except the willproduce row's label, which is "will-produce-text".
            foreach (var row in new[] { "require", "produce", "willproduce", "stack" })
            {
                var rowObject = Make(row, container.transform, 0, 0, true);
                Label(row == "willproduce" ? "will-produce-text" : row + "-text", rowObject.transform);
                for (int i = 0; i < 3; i++)
                {
                    var slot = Make("slot" + i, rowObject.transform, 0, 0, true);
                    Make("icon", slot.transform, 0, 0, true).AddComponent<Image>();
                    Label("count", slot.transform);
                    // Slot and row components are added only after their child objects exist.
                    slot.AddComponent<UIHintResourceSlot>();
                }
                rowObject.AddComponent<UIHintResources>();
            }

            var pausePanel = Root("ui-pause-panel", 0, 0, true);
            var pauseButtons = new Dictionary<string, Button>();
            foreach (var name in new[] { "Continue", "Options", "Restart", "Map", "Menu", "Skip" })
            {
                // The six pause buttons are kept by name so they can be assigned to PauseService's
                // fields below.
                pauseButtons[name] = Btn(name, pausePanel.transform);
            }
            var menuButton = Btn("ui-menu-button", null);
            var menuHint = menuButton.gameObject.AddComponent<UIHintable>();
            // The menu hint is shown through a child's CanvasGroup and Text, using the text key
            // "ui.menu.hint" and a 0.5 delay.
            menuHint.hintGroup = Make("menu-hint", menuButton.transform, 0, 0, true).AddComponent<CanvasGroup>();
            menuHint.hintText = menuHint.hintGroup.gameObject.AddComponent<Text>();
            menuHint.text = "ui.menu.hint";
            menuHint.delay = 0.5f;

            var prompt = Root("ui-prompt", 0, 0, true).AddComponent<UIPromptWindow>();
            prompt.panel = Make("prompt-panel", prompt.transform, 0, 0, true);
            prompt.text = Label("prompt-text", prompt.panel.transform);
            prompt.btnYes = Btn("Yes", prompt.panel.transform);
            prompt.btnNo = Btn("No", prompt.panel.transform);
            var options = Root("ui-options", 0, 0, true).AddComponent<UIOptionsWindow>();
            options.panel = Make("options-panel", options.transform, 0, 0, true);
            options.btnTutorials = Btn("Tutorials", options.panel.transform);
            options.btnClose = Btn("Close", options.panel.transform);
            // Not a root, so ActivateRoots leaves it inactive. GameObject.Find cannot see it, and
            // its Awake waits until the "leaderboard" button activates it, after listText has been
            // set.
            var leaderboard = Make("ui-leaderboard", null, 0, 0, true);
            leaderboard.SetActive(false);
            leaderboard.AddComponent<UILeaderboardWindow>().listText = Label("leaderboard-text", leaderboard.transform);

            var goalRow = Root("goal-row", 0, 0, true);
            goalRow.AddComponent<Animator>();
            // The goal row's children follow a naming layout: a "Text" label holding "mark-image",
            // and an "Image" holding "normal" and "checked". UIGoalEntity is added only after all
            // of them exist.
            Make("mark-image", Label("Text", goalRow.transform).transform, 0, 0, true).AddComponent<Image>();
            var goalImage = Make("Image", goalRow.transform, 0, 0, true);
            Make("normal", goalImage.transform, 0, 0, true).AddComponent<Image>();
            Make("checked", goalImage.transform, 0, 0, true).AddComponent<Image>();
            goalRow.AddComponent<UIGoalEntity>();
            var flashImage = Root("flash-image", 0, 0, true).AddComponent<UIImageFlash>();

            // The tutorial window is only a bare RectTransform root, handed to NewTutorialService
            // below.
            var tutorialWindow = Root("ui-tutorial-window", 0, 0, true).GetComponent<RectTransform>();
            var outlineHint = Root("outline-hint").AddComponent<OutlineHintEntity>();
            outlineHint.spriteRenderer = outlineHint.gameObject.AddComponent<SpriteRenderer>();

            // The points are children of the path root at the origin, so their local positions are
            // world positions.
            var pathData = Root("path").AddComponent<PathData>();
            var points = new PathPoint[6];
            // In world units, p0 to p4 lie along y = 0 from -6 to 6 in steps of 3, and p5 lies at
            // (-3, -3), below p1.
            float[,] positions = { { -6, 0 }, { -3, 0 }, { 0, 0 }, { 3, 0 }, { 6, 0 }, { -3, -3 } };
            for (int i = 0; i < points.Length; i++)
            {
                points[i] = Make("p" + i, pathData.transform, positions[i, 0], positions[i, 1]).AddComponent<PathPoint>();
            }
            // Each edge is added in both directions, which makes the graph undirected: the road
            // runs 0-1-2-3-4 and a branch runs 1-5. The house at p0 reaches the sawmill at p4 only
            // through p2, where the rock sits, while the bush at p5 is off the road.
            foreach (var pair in new[] { new[] { 0, 1 }, new[] { 1, 2 }, new[] { 2, 3 }, new[] { 3, 4 }, new[] { 1, 5 } })
            {
                points[pair[0]].neighbours.Add(points[pair[1]]);
                points[pair[1]].neighbours.Add(points[pair[0]]);
            }

            var house = MapObject<LivingBuilding>("house", "house-1", -6, 0, points[0]);
            Object.Destroy(house.GetComponent<BoxCollider2D>());
            var rock = MapObject<ResourceMapEntity>("rock", "rock-1", 0, 0, points[2]);
            rock.fxHit = "fx-hit";
            rock.fxProgress = "fx-progress";
            rock.fxFinished = "fx-finished";
            // Built by hand rather than with MapObject, so its ice and block-icon children and its
            // extra fields are set up on the same object. It is linked to p4, the road's far end
            // at (6, 0).
            var sawmill = Root("sawmill", 6, 0);
            sawmill.AddComponent<SpriteRenderer>();
            sawmill.AddComponent<BoxCollider2D>();
            var ice = Make("ice", sawmill.transform);
            ice.AddComponent<SpriteRenderer>();
            Make("block-icon", sawmill.transform).AddComponent<SpriteRenderer>();
            var building = sawmill.AddComponent<ProducingBuilding>();
            building.id = "sawmill";
            building.guid = "sawmill-1";
            building.iceGameObject = ice;
            building.specialSound = "sawmill_produce";
            points[4].linkedObject = sawmill;
            MapObject<ResourceMapEntity>("bush", "bush-1", -3, -3, points[5]);
            // The puzzle piece is linked to no path point and sits at (-3, 3), above the road.
            MapObject<PuzzlePartEntity>("puzzle", string.Empty, -3, 3, null);
            // Two workers keep the default workerType, and a third is made a BUILDER. All three
            // start at the house's position, (-6, 0).
            for (int i = 0; i < 2; i++)
            {
                Root("worker" + i, -6, 0).AddComponent<WorkerEntity>();
            }
            Root("builder", -6, 0).AddComponent<WorkerEntity>().workerType = WorkerEntity.eWorkerType.BUILDER;

            // The kernel's root is made after every map and UI root, so it activates last.
            var kernel = Root("kernel").AddComponent<uFrameKernel>();
            var go = kernel.gameObject;
            go.AddComponent<InputService>();
            go.AddComponent<PoolService>();
            go.AddComponent<HintService>();
            var pause = go.AddComponent<PauseService>();
            pause.btnContinue = pauseButtons["Continue"];
            pause.btnOptions = pauseButtons["Options"];
            pause.btnRestart = pauseButtons["Restart"];
            pause.btnMap = pauseButtons["Map"];
            pause.btnMenu = pauseButtons["Menu"];
            pause.btnSkip = pauseButtons["Skip"];
            var tutorials = go.AddComponent<NewTutorialService>();
            tutorials.tutorialWindow = tutorialWindow;
            go.AddComponent<OutlineHintService>().original = outlineHint;
            go.AddComponent<TaskService>();
            go.AddComponent<WorkerManager>();
            go.AddComponent<LevelTimeService>();
            go.AddComponent<FloatResourceVisualizer>();
            // These services are plain objects rather than components, so they go into the
            // kernel's systemServices list instead of being added with AddComponent.
            kernel.systemServices.AddRange(new SystemService[] { new PathService(), new LevelSettingsService(), new ResourceManager(), new SpellService(), new HelperService(), new ScoreService(), new GoalService() });

            // What a level's own scripts would do: start a tutorial, a snow storm, a spell, a flash,
            // show the leaderboard as the level's end screen.
            Btn("show-tutorial", null, () => tutorials.ShowTutorial(new TutorialTargetResourceMapEntity { target = rock }, NewTutorialService.eTutorialType.OBJECT));
            // The published event is printed by the host's subscription like any other message.
            Btn("storm", null, () => kernel.Publish(new StartSnowStormEvent { tapCount = 3 }));
            // These two buttons add and remove FAST_RESOURCES_OUTPUT in SpellService's running
            // set.
            Btn("fast-output", null, () => kernel.Publish(new OnSpellStartedEvent { spellType = eSpellType.FAST_RESOURCES_OUTPUT }));
            Btn("fast-output-end", null, () => kernel.Publish(new OnSpellStoppedEvent { spellType = eSpellType.FAST_RESOURCES_OUTPUT }));
            Btn("flash", null, () => flashImage.Flash());
            Btn("leaderboard", null, () => leaderboard.SetActive(true));
            ActivateRoots();
        }

        /// <summary>
        /// The level map: level buttons 0 to 11 and a puzzle button on a scrolling strip, the roll
        /// buttons, the score and the window's handler buttons.
        /// </summary>
        public static void Map()
        {
            Camera();
            Root("fx-icon-loop");
            Root("buy-full-version").AddComponent<FullVersionDeactivator>();
            var window = Root("map-window", 0, 0, true).AddComponent<UIGlobalMapWindow>();
            var scroll = Make("map-scroll", window.transform, 0, 0, true);
            window.scrollRect = scroll.AddComponent<ScrollRect>();
            scroll.AddComponent<UICenterOnItem>();
            window.scrollRect.viewport = Make("map-viewport", scroll.transform, 0, 0, true).GetComponent<RectTransform>();
            // The viewport is 16 by 9 units and the content 40 by 9, so the content is wider than
            // the view and can scroll.
            window.scrollRect.viewport.sizeDelta = new Vector2(16, 9);
            window.scrollRect.content = Make("map-content", window.scrollRect.viewport, 0, 0, true).GetComponent<RectTransform>();
            window.scrollRect.content.sizeDelta = new Vector2(40, 9);
            // Makes thirteen buttons. Indices 0 to 11 become "level0" to "level11", and index 12
            // becomes "puzzle1", the only one with isPuzzle set. Buttons sit at x = 2 + 3i, so
            // level0 is at 2, level11 at 35 and puzzle1 at 38, all inside the 40-unit content.
            for (int i = 0; i <= 12; i++)
            {
                var button = Btn(i < 12 ? "level" + i : "puzzle1", window.scrollRect.content);
                button.transform.localPosition = new Vector3(2 + 3 * i, 0, 0);
                button.gameObject.AddComponent<UILevelMapAdvancedButton>().isPuzzle = i == 12;
            }
            window.rollLeftButton = Make("roll-left", window.transform, 0, 0, true).AddComponent<UIRollButton>();
            window.rollRightButton = Make("roll-right", window.transform, 0, 0, true).AddComponent<UIRollButton>();
            window.scoreText = Label("score-text", window.transform);
            // These handler buttons call the window's methods directly, so "click Play" runs
            // window.Play.
            Btn("Play", window.transform, window.Play);
            Btn("Castle", window.transform, window.Castle);
            Btn("MainMenu", window.transform, window.MainMenu);
            Btn("Leaderboard", window.transform, window.Leaderboard);
            Btn("RestorePurchases", window.transform, window.RestorePurchases);
            ActivateRoots();
        }

        /// <summary>
        /// The main menu's language button; its other buttons are the host's load command.
        /// </summary>
        public static void MainMenu()
        {
            Camera();
            var language = Root("language-button", 0, 0, true).AddComponent<UILanguageButton>();
            language.image = language.gameObject.AddComponent<Image>();
            // Two sprites are made in code and given only the names "en" and "de", since the art
            // is blank.
            language.sprites = new[] { new Sprite { name = "en" }, new Sprite { name = "de" } };
            ActivateRoots();
        }

        /// <summary>
        /// The credits: one block per line of titles.txt, and a logo for its "LOGO" line.
        /// </summary>
        public static void Credits()
        {
            Camera();
            var credits = Root("credits", 0, 0, true);
            var content = Make("credits-content", credits.transform, 0, 0, true);
            // The block and the logo are template children of the content. The player receives
            // them as blockSource and customSources instead of building its own.
            var block = Make("block", content.transform, 0, 0, true);
            Label("left", block.transform);
            Label("right", block.transform);
            var player = credits.AddComponent<WBTitlePlayer>();
            player.scrollRect = credits.AddComponent<ScrollRect>();
            player.scrollRect.content = content.GetComponent<RectTransform>();
            player.blockSource = block;
            // customTags and customSources pair up by index, so the "LOGO" tag uses the logo
            // object.
            player.customTags = new[] { "LOGO" };
            player.customSources = new[] { Make("logo", content.transform, 0, 0, true) };
            ActivateRoots();
        }
    }
}
