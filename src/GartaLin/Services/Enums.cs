namespace GartaLin
{
    public enum eInputType
    {
        NORMAL
    }
}

namespace GartaLin.Classes
{
    /// <summary>
    /// The outline hint's shape; NONE shows no outline hint.
    /// </summary>
    public enum eHintType
    {
        NORMAL,
        NONE
    }
}

namespace GartaLin.Services
{
    /// <summary>
    /// Whether a task can be pushed on a target now: PENDING means it can.
    /// </summary>
    public enum eAvailableStatus
    {
        PENDING,
        NOT_AVAILABLE,
        NO_RESOURCES,
        NO_WORKER,
        NO_PATH
    }

    public enum eSoundMode
    {
        LOOP,
        ONCE
    }

    public enum eSpellType
    {
        FAST_RESOURCES_OUTPUT,
        WORK_FAST
    }
}

namespace Assets.Game.Services
{
}

namespace Assets.Scripts.Utils
{
}

namespace Assets.Scripts.Extensions
{
}
