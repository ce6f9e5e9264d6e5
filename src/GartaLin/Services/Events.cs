/*
 * Empty marker classes that name level and hero animation outcomes as event types.
 */
using UnityEngine;

namespace GartaLin.Services
{
	public class LevelGameWin3Stars {
	}

	public class HeroAnimationWinFinish {
	}

	public class LevelGameStart {
	}

	public class LevelGameWin {
	}

	public class LevelGameLose {
	}
}
