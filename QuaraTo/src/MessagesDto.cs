/*
 * Models the server's messages array: each entry has a code and a severity, and nests its own code
 * with error and error_description strings.
 */
namespace QuaraTo
{
    using System.Collections.Generic;

    public class AEMessagesDto
    {
        public List<MessagesDetailsDto> messages { get; set; }
    }

    public class MessagesDetailsDto
    {
        public int code { get; set; }
        public string severity { get; set; }
        public MessagesInternalsDto message { get; set; }
    }

    public class MessagesInternalsDto
    {
        public int code { get; set; }
        public string error { get; set; }
        public string error_description { get; set; }
    }
}
