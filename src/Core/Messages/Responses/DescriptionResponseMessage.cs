/*
 * Base for description responses: it holds their text as a byte array that subclasses set through
 * MyText and callers read through GetText.
 */
namespace TORVIMEX.Core.Messages.Responses
{
    public abstract class DescriptionResponseMessage :Message
    {
        private byte[] myText;

        protected byte[] MyText
        {
            get { return myText; }
            set { myText = value; }
        }

        public byte[] GetText()
        {
            return MyText;
        }
    }
}
