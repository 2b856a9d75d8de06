/*
 * Declares a drawable, updatable receiver of named messages with argument arrays.
 */
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework;

interface IMessageReceiver : IDrawable, IUpdateable
{
    void ReceiveMessage(string name, object[] vals);
}
