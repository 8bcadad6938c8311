/*
 * Returns fixed greeting strings; the overload taking a flag returns a different text when the
 * flag is true.
 */
namespace DorviLix
{
    public class Hello
    {
        public Hello()
        {
            
        }

        public string GimmeAHello()
        {
            return "Hello!";
        }

        public string GimmeAHello (bool isAngry)
        {
            if (isAngry)
            {
                return "angry hello.";
            }
            return "Hello.";
        }
    }
}
