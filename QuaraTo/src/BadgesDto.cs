/*
 * Maps the badges/list reply: data holds each badge's name and label, with separate app and web
 * variants of its description and image, plus any server messages.
 */
namespace QuaraTo
{
    using System.Collections.Generic;

    public class BadgesDataDto
    {
        public List<BadgesDetailsDto> data { get; set; }
        public List<MessagesDetailsDto> messages;
    }

    public class BadgesDetailsDto
    {
        public string name { get; set; }
        public string label { get; set; }
        public BadgeDescription descriptions { get; set; }
        public BadgeImage images { get; set; }
    }

    public class BadgeDescription
    {
        public string app { get; set; }
        public string web { get; set; }
    }

    public class BadgeImage
    {
        public string app { get; set; }
        public string web { get; set; }
    }
}
