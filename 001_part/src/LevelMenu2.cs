/*
 * Offers a round-length menu with one entry per fixed question count and one entry covering every
 * currently visible question. Choosing an entry closes this menu and passes the count to a new
 * FlowController. On each input pass, the first pad found pressing select becomes the active
 * player and is synced before the base menu handles input.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

sealed class LevelMenu2 : MenuScreen
{
    public LevelMenu2() : base(StringLookup.Get(-245424622))
    {
        foreach (int i in new int[] { 10, 20, 40, 50, 80, 100 })
            base.GetEntries().Add(new MenuItem(i.ToString(), StringLookup.Get(-245424636) + i + StringLookup.Get(-245424593), MenuScreen.EntryFont, 1f));

        int ind = QuestionScreen.GetVisibleQuestions().Count;
        base.GetEntries().Add(new MenuItem(StringLookup.Get(-245424163), StringLookup.Get(-245424181) + ind + StringLookup.Get(-245424230), MenuScreen.EntryFont, 1f));
    }

    protected override void OnSelectEntry(int index)
    {

        MenuItem msw = base.GetEntries()[index] as MenuItem;
        int itemNum = -1;
        // The all-questions entry is recognised by its text. Every other entry was built with
        // i.ToString(), so int.Parse reads the count back, for example 40.
        if (msw.GetText() == StringLookup.Get(-245424163))
            itemNum = QuestionScreen.GetVisibleQuestions().Count;
        else
            itemNum = int.Parse(msw.GetText());

        ExitScreen();
        GetDrawableMenu().AddComponent(new FlowController(itemNum));

        base.OnSelectEntry(index);
    }

    public override void HandleInput(InputState i)
    {
        int selIndex = -1;
        for (int j = 0; j < 4; ++j)
            if (i.IsSelectPressed((PlayerIndex)j))
            {
                selIndex = j;
                break;
            }
        if (selIndex >= 0)
        {
            MainGame.Instance.ActivePlayer = (PlayerIndex)selIndex;
            MainGame.SyncActiveGamer(true);
        }

        base.HandleInput(i);
    }
}
