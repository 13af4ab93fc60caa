/*
 * A plain data holder that pairs four positions (first, previous, next and last) with a respondent
 * id for each. It has no logic of its own; callers set and read each pair through the matching
 * properties.
 */
using Torrira.Data;

namespace Torrira.Business.Respondents.BrowseView
{
    public class BrowseRespondentPositions
    {

        /// <summary>
        /// Positions are longs that default to 0. Nothing here keeps them ordered or tied to their
        /// ids, so a caller must set each position together with its respondent id.
        /// </summary>
        private long nextPosition;
        private long previousPosition;
        private long firstPosition;
        private long lastPosition;

        /// <summary>
        /// The ids stay null until set, because no constructor assigns them.
        /// </summary>
        private string nextRespondentId;
        private string previousRespondentId;
        private string firstRespondentId;
        private string lastRespondentId;

        public long NextPosition
        {
            get { return nextPosition; }
            set { nextPosition = value; }
        }

        public string NextRespondentId
        {
            get { return nextRespondentId; }
            set { nextRespondentId = value; }
        }

        public long PreviousPosition
        {
            get { return previousPosition; }
            set { previousPosition = value; }
        }

        public string PreviousRespondentId
        {
            get { return previousRespondentId; }
            set { previousRespondentId = value; }
        }

        public long FirstPosition
        {
            get { return firstPosition; }
            set { firstPosition = value; }
        }

        public string FirstRespondentId
        {
            get { return firstRespondentId; }
            set { firstRespondentId = value; }
        }

        public long LastPosition
        {
            get { return lastPosition; }
            set { lastPosition = value; }
        }
        public string LastRespondentId
        {
            get { return lastRespondentId; }
            set { lastRespondentId = value; }
        }
    }
}
