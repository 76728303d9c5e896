using UnityEngine;

namespace GoldDigger
{
    // A page of the journal, numbered through the whole book by MenuDiary2.
    public class JournalPage : MonoBehaviour
    {
        public int PageIndex;
    }
}
