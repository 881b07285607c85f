/*
 * Turns a song model's text into trimmed note strings by stripping every line break from the
 * content and splitting what remains on semicolons.
 */
using System.Text.RegularExpressions;
namespace Assets.Scripts
{
    public class Song
    {
        public SongProgress songProgress;
        public SongModel songModel;
        public string[] notes;

        public void SetSong(SongModel songModel)
        {
            this.songModel = songModel;
            // The model's own content is overwritten with the stripped text, so a note that spans
            // lines joins into one token; a trailing semicolon leaves an empty last entry.
            songModel.content = Regex.Replace(songModel.content, @"\r\n?|\n", string.Empty);
            notes = songModel.content.Split(';');
            for (int i = 0; i < notes.Length; i++)
                notes[i] = notes[i].Trim();
        }
    }

    public class SongModel
    {
        public string content { get; set; }
        public string songName { get; set; }
        public string actor { get; set; }
        public int cost { get; set; }
    }
}
