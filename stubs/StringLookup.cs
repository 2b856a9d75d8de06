/*
 * Stand-in for the game's hidden-string lookup. The real class decodes the game's own strings; this
 * one decodes nothing and returns a token made from the key alone: the letter s and the key's
 * digits without the sign (-245418180 gives s245418180). Asset names, file names, XML names and
 * menu routing all go by these tokens, so whatever compares strings by identity keeps working.
 */
public static class StringLookup
{
    public static string Get(int key)
    {
        return "s" + System.Math.Abs((long)key);
    }
}
