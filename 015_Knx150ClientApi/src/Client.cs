/*
 * Client account data: a name, a password and a flag that the two-argument constructor sets to
 * false; the parameterless constructor leaves all three at their defaults.
 */
namespace Knx150ClientApi
{
    public class Client
    {
        public Client()
        {

        }

        public Client(string name, string password)
        {
            Name = name;
            Password = password;
            EmptyQueuesOnLogin = false;
        }

        public string Name { get; set; }
        public string Password { get; set; }
        public bool EmptyQueuesOnLogin { get; set; }
    }
}
