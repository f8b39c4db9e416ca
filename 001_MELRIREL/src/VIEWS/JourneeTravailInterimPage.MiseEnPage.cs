/*
 * Builds the work-day entry page in code, binding each field to the binding context's properties.
 */
using System;
using MELRIREL.UTILS;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MELRIREL.VIEWS
{
    public partial class JourneeTravailInterimPage : ContentPage
    {
        private Picker LstEmploi;
        private Picker LstVehicule;
        /// <summary>
        /// Wraps the morning driving-time grid; shown only while EstVisibleZoneConduite is true.
        /// </summary>
        private StackLayout StTempConduiteMatin;

        private void InitializeComponent()
        {
            Color couleurVert = Color.FromHex("#22B14C");
            Color couleurSaisie = Color.FromHex("#F9CDAA");
            Color couleurConduite = Color.FromHex("#FFFFCC");

            Label CreerLibelle(string texte) => new Label { Text = texte, VerticalTextAlignment = TextAlignment.Center };

            Label CreerBandeau(string texte, Color fond) => new Label
            {
                Text = texte,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                BackgroundColor = fond
            };

            TimePicker CreerSaisieHeure(string chemin)
            {
                TimePicker saisie = new TimePicker { Format = "HH:mm", BackgroundColor = couleurSaisie };
                saisie.SetBinding(TimePicker.TimeProperty, chemin, BindingMode.TwoWay);
                return saisie;
            }

            Entry CreerCommentaire(string chemin)
            {
                Entry saisie = new Entry { Placeholder = "Commentaire", MaxLength = 200 };
                saisie.SetBinding(Entry.TextProperty, chemin, BindingMode.TwoWay);
                return saisie;
            }

            Trigger CreerDeclencheurInactif()
            {
                Trigger declencheur = new Trigger(typeof(TimePicker)) { Property = VisualElement.IsEnabledProperty, Value = false };
                declencheur.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = couleurVert });
                declencheur.Setters.Add(new Setter { Property = TimePicker.FontAttributesProperty, Value = FontAttributes.Bold });
                return declencheur;
            }

            Resources = new ResourceDictionary();
            Resources.Add("ConverterLocalisation", new LocalisationConverter());
            Title = "Saisie Heure";

            // Date de la journée
            Label libelleLe = new Label
            {
                Text = "Le",
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.End,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            DatePicker dateJournee = new DatePicker
            {
                IsEnabled = false,
                Format = "dddd d MMMM yyyy",
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            dateJournee.SetBinding(DatePicker.DateProperty, "journeeTravail.Date", BindingMode.TwoWay);
            dateJournee.DateSelected += DatePicker_DateSelected;
            dateJournee.SetBinding(DatePicker.MinimumDateProperty, "MinimumSelectableDate");
            dateJournee.MaximumDate = DateTime.Now;

            StackLayout ligneDate = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                Children = { libelleLe, dateJournee }
            };

            // Statut et commentaire
            LstEmploi = new Picker
            {
                Title = "Mon statut*",
                BackgroundColor = couleurSaisie,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Picker)),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            LstEmploi.SetBinding(VisualElement.IsEnabledProperty, "EstActif");
            LstEmploi.SetBinding(Picker.ItemsSourceProperty, "typeemplois");
            LstEmploi.ItemDisplayBinding = new Binding("Libelle");
            LstEmploi.SelectedIndexChanged += TypeEmploi_Clicked;

            Editor commentaireJournee = new Editor
            {
                HeightRequest = 50,
                BackgroundColor = Color.BlanchedAlmond,
                Placeholder = "Commentaire",
                MaxLength = 200
            };
            commentaireJournee.SetBinding(VisualElement.IsEnabledProperty, "EstActif");
            commentaireJournee.SetBinding(Editor.TextProperty, "journeeTravail.Commentaire");

            Frame cadreStatut = new Frame
            {
                BorderColor = couleurVert,
                CornerRadius = 5,
                Content = new StackLayout { Children = { LstEmploi, commentaireJournee } }
            };

            StackLayout zoneEntete = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(5),
                Children = { ligneDate, cadreStatut }
            };
            zoneEntete.SetBinding(VisualElement.IsEnabledProperty, "EstSynchronise");

            StackLayout zoneIntercalaire = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            // Villes
            Label villeSelectionnee = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HeightRequest = 30,
                BackgroundColor = couleurSaisie,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };
            villeSelectionnee.SetBinding(Label.TextProperty, "VilleSelected.LibelleCP");
            TapGestureRecognizer toucherVille = new TapGestureRecognizer();
            toucherVille.Tapped += TapGestureRecognizer_Tapped;
            villeSelectionnee.GestureRecognizers.Add(toucherVille);

            Label libelleZone = CreerLibelle("Zone");
            Grid.SetColumn(libelleZone, 0);
            Grid.SetRow(libelleZone, 1);
            Label zoneVille = CreerLibelle(null);
            zoneVille.SetBinding(Label.TextProperty, "VilleSelected.Zone");
            Grid.SetColumn(zoneVille, 0);
            Grid.SetRow(zoneVille, 1);
            Label libelleLocalisation = CreerLibelle("Localisation: ");
            Grid.SetColumn(libelleLocalisation, 0);
            Grid.SetRow(libelleLocalisation, 1);
            Label localisationVille = CreerLibelle(null);
            localisationVille.HorizontalOptions = LayoutOptions.FillAndExpand;
            localisationVille.SetBinding(Label.TextProperty, new Binding("VilleSelected.Id", converter: (IValueConverter)Resources["ConverterLocalisation"]));
            Grid.SetColumn(localisationVille, 0);
            Grid.SetRow(localisationVille, 1);

            StackLayout ligneZone = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { libelleZone, zoneVille, libelleLocalisation, localisationVille }
            };
            Grid.SetColumnSpan(ligneZone, 2);
            Grid.SetRow(ligneZone, 1);

            Editor commentaireVille = new Editor
            {
                HeightRequest = 50,
                BackgroundColor = Color.BlanchedAlmond,
                Placeholder = "Commentaire",
                MaxLength = 200
            };
            commentaireVille.SetBinding(Editor.TextProperty, "journeeTravail.CommentaireVille");
            Grid.SetColumnSpan(commentaireVille, 2);
            Grid.SetRow(commentaireVille, 2);

            Frame cadreVilles = new Frame
            {
                BorderColor = couleurVert,
                CornerRadius = 5,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Children = { CreerLibelle("Villes*"), villeSelectionnee, ligneZone, commentaireVille }
                }
            };
            StackLayout zoneVilles = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { cadreVilles }
            };
            zoneVilles.SetBinding(VisualElement.IsVisibleProperty, "EstVisibleZoneVille");

            // Véhicule
            LstVehicule = new Picker
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = couleurSaisie,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Picker))
            };
            LstVehicule.SetBinding(Picker.ItemsSourceProperty, "vehicules");
            LstVehicule.ItemDisplayBinding = new Binding("LibelleFormate");
            LstVehicule.SelectedIndexChanged += Vehicule_Clicked;

            Frame cadreVehicule = new Frame
            {
                BorderColor = couleurVert,
                CornerRadius = 5,
                Content = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children = { CreerLibelle("Véhicule équipe*"), LstVehicule }
                }
            };
            cadreVehicule.SetBinding(VisualElement.IsVisibleProperty, "EstVisibleZoneConduite");

            // Matin
            Switch interrupteurMatin = new Switch();
            interrupteurMatin.SetBinding(Switch.IsToggledProperty, "EstTravailMatin", BindingMode.TwoWay);
            interrupteurMatin.SetBinding(VisualElement.IsEnabledProperty, "EstActifMatin");
            interrupteurMatin.Toggled += Switch_Toggled;
            StackLayout ligneMatin = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    new Label { Text = "J’ai travaillé le matin", VerticalOptions = LayoutOptions.Center },
                    interrupteurMatin
                }
            };

            Grid grilleConduiteMatin = new Grid { RowSpacing = 5 };
            grilleConduiteMatin.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });
            grilleConduiteMatin.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            Label bandeauConduiteMatin = CreerBandeau("MATIN - Temps conduite", couleurConduite);
            bandeauConduiteMatin.FontAttributes = FontAttributes.Bold;
            grilleConduiteMatin.Children.Add(bandeauConduiteMatin, 0, 2, 0, 1);
            TimePicker heureDebutConduiteMatin = CreerSaisieHeure("HeureDebutConduiteMatin");
            heureDebutConduiteMatin.Unfocused += TimePicker_Unfocused_4;
            heureDebutConduiteMatin.HorizontalOptions = LayoutOptions.Start;
            grilleConduiteMatin.Children.Add(heureDebutConduiteMatin, 0, 1);
            grilleConduiteMatin.Children.Add(CreerLibelle("Heure de départ de l'entreprise*"), 1, 1);
            TimePicker heureFinConduiteMatin = CreerSaisieHeure("HeureFinConduiteMatin");
            heureFinConduiteMatin.Unfocused += TimePicker_Unfocused;
            heureFinConduiteMatin.HorizontalOptions = LayoutOptions.Start;
            grilleConduiteMatin.Children.Add(heureFinConduiteMatin, 0, 2);
            grilleConduiteMatin.Children.Add(CreerLibelle("Heure d'arrivée 1er client*"), 1, 2);

            StTempConduiteMatin = new StackLayout { Children = { grilleConduiteMatin } };
            StTempConduiteMatin.SetBinding(VisualElement.IsVisibleProperty, "EstVisibleZoneConduite");
            StackLayout zoneConduiteMatin = new StackLayout { Children = { StTempConduiteMatin } };
            zoneConduiteMatin.SetBinding(VisualElement.IsEnabledProperty, "IsEnableZoneMatin");

            Label etatJournee = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                FontAttributes = FontAttributes.Bold,
                BackgroundColor = Color.Yellow,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            etatJournee.SetBinding(Label.TextProperty, "EtatSaieDebutjournee", BindingMode.TwoWay);
            StackLayout zoneTempsJournee = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Children =
                {
                    new Label
                    {
                        Text = "Temps de journée",
                        FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                        FontAttributes = FontAttributes.Bold,
                        BackgroundColor = Color.Yellow,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        HorizontalOptions = LayoutOptions.FillAndExpand
                    },
                    etatJournee
                }
            };

            Grid grilleMatin = new Grid { RowSpacing = 5 };
            grilleMatin.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });
            grilleMatin.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
            grilleMatin.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grilleMatin.Children.Add(CreerBandeau("Heure du Matin", couleurVert), 0, 3, 0, 1);
            grilleMatin.Children.Add(CreerLibelle("Début premier client*"), 0, 1);
            TimePicker heureDebutMatin = CreerSaisieHeure("HeureDebutMatin");
            heureDebutMatin.Unfocused += TimePicker_Unfocused_1;
            grilleMatin.Children.Add(heureDebutMatin, 1, 1);
            grilleMatin.Children.Add(CreerCommentaire("journeeTravail.commentaireDebutMatin"), 2, 1);
            grilleMatin.Children.Add(CreerLibelle("Heure Fin matinée*"), 0, 2);
            TimePicker heureFinMatin = CreerSaisieHeure("HeureFinMatin");
            heureFinMatin.SetBinding(VisualElement.IsEnabledProperty, "ChangerHeureFinMatineeDebutAprem");
            heureFinMatin.Unfocused += TimePicker_Unfocused_6;
            heureFinMatin.Triggers.Add(CreerDeclencheurInactif());
            grilleMatin.Children.Add(heureFinMatin, 1, 2);
            grilleMatin.Children.Add(CreerCommentaire("journeeTravail.commentaireFinMatin"), 2, 2);

            StackLayout zoneHeuresMatin = new StackLayout { Children = { grilleMatin } };
            zoneHeuresMatin.SetBinding(VisualElement.IsEnabledProperty, "IsEnableZoneMatin");

            StackLayout zoneMatin = new StackLayout
            {
                Children =
                {
                    new StackLayout { Children = { zoneConduiteMatin, zoneTempsJournee, zoneHeuresMatin } }
                }
            };
            zoneMatin.SetBinding(VisualElement.IsVisibleProperty, "EstTravailMatin");

            // Après-midi
            Switch interrupteurMidi = new Switch();
            interrupteurMidi.SetBinding(Switch.IsToggledProperty, "EstTravailMidi", BindingMode.TwoWay);
            interrupteurMidi.SetBinding(VisualElement.IsEnabledProperty, "EstActifMidi");
            interrupteurMidi.Toggled += Switch_Toggled;
            StackLayout ligneMidi = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    new Label { Text = "J’ai travaillé l’après-midi", VerticalOptions = LayoutOptions.Center },
                    interrupteurMidi
                }
            };

            Grid grilleApresMidi = new Grid { RowSpacing = 5 };
            grilleApresMidi.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grilleApresMidi.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2, GridUnitType.Star) });
            grilleApresMidi.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grilleApresMidi.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grilleApresMidi.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grilleApresMidi.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });
            grilleApresMidi.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
            grilleApresMidi.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grilleApresMidi.Children.Add(CreerBandeau("Pause repas", couleurVert), 0, 3, 0, 1);

            Switch interrupteurRepas = new Switch
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            interrupteurRepas.SetBinding(VisualElement.IsEnabledProperty, "EstTravailMatin");
            interrupteurRepas.SetBinding(Switch.IsToggledProperty, "RepasMidi", BindingMode.TwoWay);
            interrupteurRepas.Toggled += Switch_Toggled_1;
            StackLayout lignePauseRepas = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    new Label
                    {
                        Text = "De 12h30 à 13h30",
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = TextAlignment.Center
                    },
                    interrupteurRepas
                }
            };
            grilleApresMidi.Children.Add(lignePauseRepas, 0, 3, 1, 2);

            grilleApresMidi.Children.Add(CreerBandeau("Heure Apres Midi", couleurVert), 0, 3, 2, 3);
            grilleApresMidi.Children.Add(CreerLibelle("Début travail*"), 0, 3);
            TimePicker heureDebutAprem = CreerSaisieHeure("HeureDebutAprem");
            heureDebutAprem.SetBinding(VisualElement.IsEnabledProperty, "ChangerHeureFinMatineeDebutAprem");
            heureDebutAprem.Unfocused += TimePicker_Unfocused_7;
            heureDebutAprem.Triggers.Add(CreerDeclencheurInactif());
            grilleApresMidi.Children.Add(heureDebutAprem, 1, 3);
            grilleApresMidi.Children.Add(CreerCommentaire("journeeTravail.commentaireDebutAprem"), 2, 3);
            grilleApresMidi.Children.Add(CreerLibelle("Fin dernier client*"), 0, 4);
            TimePicker heureFinAprem = CreerSaisieHeure("HeureFinAprem");
            heureFinAprem.Unfocused += TimePicker_Unfocused_2;
            grilleApresMidi.Children.Add(heureFinAprem, 1, 4);
            grilleApresMidi.Children.Add(CreerCommentaire("journeeTravail.commentaireFinAprem"), 2, 4);

            Image imagePause = new Image { Source = "pause.png", HeightRequest = 40 };
            imagePause.SetBinding(VisualElement.IsVisibleProperty, "EstVisibleRepasChantier");
            Label libelleRepasChantier = new Label
            {
                Text = "Repas pris sur le chantier",
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            libelleRepasChantier.SetBinding(VisualElement.IsVisibleProperty, "EstVisibleRepasChantier");
            CheckBox caseRepasChantier = new CheckBox { HorizontalOptions = LayoutOptions.Start };
            caseRepasChantier.SetBinding(VisualElement.IsVisibleProperty, "EstVisibleRepasChantier");
            caseRepasChantier.SetBinding(CheckBox.IsCheckedProperty, "journeeTravail.SurChantier", BindingMode.TwoWay);
            StackLayout ligneRepasChantier = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { imagePause, libelleRepasChantier, caseRepasChantier }
            };
            ligneRepasChantier.SetBinding(VisualElement.IsVisibleProperty, "EstVisibleRepasChantier");
            grilleApresMidi.Children.Add(ligneRepasChantier, 0, 3, 5, 6);

            StackLayout zoneHeuresApresMidi = new StackLayout { Children = { grilleApresMidi } };
            zoneHeuresApresMidi.SetBinding(VisualElement.IsEnabledProperty, "IsEnableZoneSoir");

            Grid grilleConduiteSoir = new Grid { RowSpacing = 5 };
            grilleConduiteSoir.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });
            grilleConduiteSoir.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            Label bandeauConduiteSoir = CreerBandeau("Soir - Temps conduite", couleurConduite);
            bandeauConduiteSoir.FontAttributes = FontAttributes.Bold;
            grilleConduiteSoir.Children.Add(bandeauConduiteSoir, 0, 2, 0, 1);
            TimePicker heureDebutConduiteSoir = CreerSaisieHeure("HeureDebutConduiteSoir");
            heureDebutConduiteSoir.Unfocused += TimePicker_Unfocused_3;
            heureDebutConduiteSoir.HorizontalOptions = LayoutOptions.Start;
            grilleConduiteSoir.Children.Add(heureDebutConduiteSoir, 0, 1);
            grilleConduiteSoir.Children.Add(CreerLibelle("Heure de départ dernier client*"), 1, 1);
            TimePicker heureFinConduiteSoir = CreerSaisieHeure("HeureFinConduiteSoir");
            heureFinConduiteSoir.Unfocused += TimePicker_Unfocused_5;
            heureFinConduiteSoir.HorizontalOptions = LayoutOptions.Start;
            grilleConduiteSoir.Children.Add(heureFinConduiteSoir, 0, 2);
            grilleConduiteSoir.Children.Add(CreerLibelle("Heure d'arrivée dans l'entreprise*"), 1, 2);

            StackLayout zoneTempsConduiteSoir = new StackLayout { Children = { grilleConduiteSoir } };
            zoneTempsConduiteSoir.SetBinding(VisualElement.IsVisibleProperty, "EstVisibleZoneConduite");
            StackLayout zoneConduiteSoir = new StackLayout { Children = { zoneTempsConduiteSoir } };
            zoneConduiteSoir.SetBinding(VisualElement.IsEnabledProperty, "IsEnableZoneSoir");

            StackLayout zoneApresMidi = new StackLayout { Children = { zoneHeuresApresMidi, zoneConduiteSoir } };
            zoneApresMidi.SetBinding(VisualElement.IsVisibleProperty, "EstTravailMidi");

            Frame cadreHoraires = new Frame
            {
                BorderColor = couleurVert,
                CornerRadius = 5,
                Content = new StackLayout { Children = { ligneMatin, zoneMatin, ligneMidi, zoneApresMidi } }
            };

            StackLayout zoneSaisieActive = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Children = { zoneVilles, cadreVehicule, new StackLayout { Children = { cadreHoraires } } }
            };
            zoneSaisieActive.SetBinding(VisualElement.IsEnabledProperty, "EstActif");

            StackLayout zoneSaisie = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Children = { zoneSaisieActive }
            };
            zoneSaisie.SetBinding(VisualElement.IsEnabledProperty, "EstSynchronise");

            // Totaux et sauvegarde
            Grid grilleTotaux = new Grid();
            grilleTotaux.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
            grilleTotaux.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
            grilleTotaux.Children.Add(new Label
            {
                Text = "Total heures",
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold
            }, 0, 4, 0, 1);
            grilleTotaux.Children.Add(new Label
            {
                Text = "Travaillées",
                VerticalOptions = LayoutOptions.Center,
                FontAttributes = FontAttributes.Bold
            }, 0, 1);

            TimePicker totalTravaille = new TimePicker
            {
                IsEnabled = false,
                BackgroundColor = Color.Yellow,
                HorizontalOptions = LayoutOptions.Center
            };
            totalTravaille.SetBinding(TimePicker.TimeProperty, "TotalHeureTravaillee", BindingMode.TwoWay);
            grilleTotaux.Children.Add(totalTravaille, 1, 1);

            Label libelleConduites = new Label
            {
                Text = "conduites",
                VerticalOptions = LayoutOptions.Center,
                FontAttributes = FontAttributes.Bold
            };
            libelleConduites.SetBinding(VisualElement.IsVisibleProperty, "EstVisibleZoneConduite");
            grilleTotaux.Children.Add(libelleConduites, 2, 1);

            TimePicker totalConduite = new TimePicker
            {
                IsEnabled = false,
                BackgroundColor = Color.Yellow,
                HorizontalOptions = LayoutOptions.Center
            };
            totalConduite.SetBinding(VisualElement.IsVisibleProperty, "EstVisibleZoneConduite");
            totalConduite.SetBinding(TimePicker.TimeProperty, "TotalHeureConduite", BindingMode.TwoWay);
            grilleTotaux.Children.Add(totalConduite, 3, 1);

            ImageButton boutonSauvegarder = new ImageButton
            {
                Source = "save.png",
                BackgroundColor = Color.White,
                HeightRequest = 60,
                HorizontalOptions = LayoutOptions.Center
            };
            boutonSauvegarder.SetBinding(VisualElement.IsEnabledProperty, "EstSynchronise");
            boutonSauvegarder.Clicked += Sauvegarder_Clicked;
            grilleTotaux.Children.Add(boutonSauvegarder, 4, 1);

            StackLayout zoneTotaux = new StackLayout { Children = { grilleTotaux } };
            zoneTotaux.SetBinding(VisualElement.IsEnabledProperty, "EstActif");

            Content = new ScrollView
            {
                Content = new StackLayout
                {
                    Margin = new Thickness(10, 0, 10, 30),
                    Children = { zoneEntete, zoneIntercalaire, zoneSaisie, zoneTotaux }
                }
            };
        }
    }
}
