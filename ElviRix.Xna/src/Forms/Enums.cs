/*
 * Declares the enums used by the form layer: animation direction, state and type, logon screen
 * states and categories, score form results and modes, and the form lifecycle states.
 */
namespace ElviRix.Forms
{
    /// <summary>
    /// The values are distinct bits, so directions can be OR-ed together; for example, Up | Right
    /// gives 9.
    /// </summary>
    public enum AnimationDirection
    {
        None = 0,
        Up = 1,
        Down = 2,
        Left = 4,
        Right = 8,
    }

    public enum AnimationState
    {
        Starting = 0,
        Running = 1,
        End = 2,
    }

    public enum AnimationType
    {
        Vertical = 0,
        Horizontal = 1,
        Diagonal = 2,
    }

    public enum LogonCenterStates
    {
        Normal = 0,
        NewAccount = 1,
        SelectionPicture = 2,
    }

    public enum LogonFormCategory
    {
        Normal = 0,
        Social = 1,
        CreateNewAccount = 2,
    }

    public enum ScoreFormResult
    {
        None = 0,
        Retry = 1,
        NextLevel = 2,
        ExitGame = 3,
    }

    public enum NorroNexFormState
    {
        Initialize = 0,
        Active = 1,
        Animating = 2,
        Closeing = 3,
        Closed = 4,
    }

    public enum NorroNexScoreFormMode
    {
        Win = 0,
        Lose = 1,
    }
}
