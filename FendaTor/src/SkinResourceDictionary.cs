/*
 * A resource dictionary that holds one source URI for each of four skins and loads the one
 * matching App.Skin into Source. Each property setter stores its URI and then calls UpdateSource,
 * so setting the URI for the current skin loads it right away. Setting a URI for another skin
 * leaves Source as it is.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace FendaTor
{
    public class SkinResourceDictionary : ResourceDictionary
    {
        private Uri _darkRoundSource;
        private Uri _darkSquareSource;
        private Uri _lightRoundSource;
        private Uri _lightSquareSource;
        public Uri DarkRoundSource
        {
            get => _darkRoundSource;
            set
            {
                _darkRoundSource = value;
                UpdateSource();
            }
        }
        public Uri DarkSquareSource
        {
            get => _darkSquareSource;
            set
            {
                _darkSquareSource = value;
                UpdateSource();
            }
        }
        public Uri LightRoundSource
        {
            get => _lightRoundSource;
            set
            {
                _lightRoundSource = value;
                UpdateSource();
            }
        }
        public Uri LightSquareSource
        {
            get => _lightSquareSource;
            set
            {
                _lightSquareSource = value;
                UpdateSource();
            }
        }
        /// <summary>
        /// Later checks overwrite earlier ones, but App.Skin can match only one of them. If none
        /// matches, or the matching URI is null, Source is kept.
        /// </summary>
        public void UpdateSource()
        {
            Uri oldSource = null;


            if (App.Skin == Skin.DarkRound)
            {
                oldSource = DarkRoundSource;
            }

            if (App.Skin == Skin.DarkSquare)
            {
                oldSource = DarkSquareSource;
            }

            if (App.Skin == Skin.LightRound)
            {
                oldSource = LightRoundSource;
            }

            if (App.Skin == Skin.LightSquare)
            {
                oldSource = LightSquareSource;
            }


            // Uri's != compares by value, so an equal URI is not assigned again and the dictionary
            // is not reloaded for nothing.
            if (oldSource != null && Source != oldSource)
            {
                Source = oldSource;
            }
        }
    }
}
