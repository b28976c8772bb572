// Stand-in for the ex2D plugin's helper namespace ex2D.Detail: ScratchToWinScreen names it in a
// using line and calls nothing from it.
namespace ex2D.Detail
{
}
