/*
 * Chooses one of four resource-dictionary Uris based on the current App.Skin and loads it as this
 * dictionary's Source. Each Uri property setter stores its value and then re-runs UpdateSource, so
 * Source follows whichever property matches the active skin.
 */
namespace FendaTor
{
    public class SkinResourceDictionary : System.Windows.ResourceDictionary
    {
        private System.Uri _darkRoundSource;
        private System.Uri _darkSquareSource;
        private System.Uri _lightRoundSource;
        private System.Uri _lightSquareSource;

        public System.Uri DarkRoundSource
        {
            get { return this._darkRoundSource; }
            set
            {
                this._darkRoundSource = value;
                this.UpdateSource();
            }
        }
        public System.Uri DarkSquareSource
        {
            get { return this._darkSquareSource; }
            set
            {
                this._darkSquareSource = value;
                this.UpdateSource();
            }
        }
        public System.Uri LightRoundSource
        {
            get { return this._lightRoundSource; }
            set
            {
                this._lightRoundSource = value;
                this.UpdateSource();
            }
        }
        public System.Uri LightSquareSource
        {
            get { return this._lightSquareSource; }
            set
            {
                this._lightSquareSource = value;
                this.UpdateSource();
            }
        }

        /// <summary>
        /// Compares App.Skin with each of the four Skin values. If none matches, or the matching
        /// Uri is still null, Source is left as it was. Calling this again after App.Skin changes
        /// switches Source to that skin's Uri.
        /// </summary>
        public void UpdateSource()
        {
            System.Uri style = null;

            if(App.Skin == Skin.DarkRound)
                style = this.DarkRoundSource;
            if(App.Skin == Skin.DarkSquare)
                style = this.DarkSquareSource;
            if(App.Skin == Skin.LightRound)
                style = this.LightRoundSource;
            if(App.Skin == Skin.LightSquare)
                style = this.LightSquareSource;

            // Comparing first means that setting the Uri of another skin, or setting the same Uri
            // again, does not reload the dictionary.
            if(style != null && this.Source != style)
                this.Source = style;
        }
    }
}
