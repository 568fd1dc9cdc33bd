/*
 * Holds two integers, an Index and a RatingToSend.
 */
using System;
namespace QuaraTo
{
    public class RatingMapping
    {
        public int Index { get; set; }
        public int RatingToSend { get; set; }
    }
}
