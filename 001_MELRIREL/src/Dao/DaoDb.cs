using MELRIREL.ENTITE;
using MELRIREL.Persistence;
using MELRIREL.TABLES;
using MELRIREL.UTILS;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace MELRIREL.Dao
{
    public class ServiceDao
    {
        /// <summary>
        /// Every query and write in the class goes through this connection; no method here closes
        /// it or guards it with a lock.
        /// </summary>
        private SQLite.SQLiteConnection db;
        /// <summary>
        /// The connection comes from the platform's ISQLiteDB service, which must be registered
        /// before any ServiceDao is created.
        /// </summary>
        public ServiceDao()
        {
            // Each instance asks the service for its connection once, here, and keeps it for its
            // whole life.
            db = DependencyService.Get<ISQLiteDB>().GetConnection();
        }

        /// <summary>
        /// Creates each table that TableExist reports missing, so calling it on every start leaves
        /// stored rows alone. Any failure is rethrown as a new exception whose message starts with
        /// "CreerDatabase ".
        /// </summary>
        public void CreerDataBase()
        {
            try
            {
                if (!TableExist("JourneeAbsenceDB"))
                    db.CreateTable<JourneeAbsenceDB>();

                if (!TableExist("CalendrierJournerTravailDB"))
                    db.CreateTable<CalendrierJourneeTravailDB>();

                if (!TableExist("InscriptionPortableDB"))
                    db.CreateTable<InscriptionPortableDB>();

                if (!TableExist("DossierDB"))
                    db.CreateTable<DossierDB>();

                if (!TableExist("ConfigurationTypePanneDossierCommentaireDB"))
                    db.CreateTable<ConfigurationTypePanneDossierCommentaireDB>();

                if (!TableExist("TypePanneDossierDB"))
                    db.CreateTable<TypePanneDossierDB>();

                if (!TableExist("PanneDB"))
                    db.CreateTable<PanneDB>();

                if (!TableExist("ContactSocialDB"))
                    db.CreateTable<ContactSocialDB>();

                if (!TableExist("FichierDB"))
                    db.CreateTable<FichierDB>();

                if (!TableExist("VilleDB"))
                    db.CreateTable<VilleDB>();

                if (!TableExist("UniteDB"))
                    db.CreateTable<UniteDB>();

                if (!TableExist("JourneeTravailDB"))
                    db.CreateTable<JourneeTravailDB>();

                if (!TableExist("TypeEmploiDB"))
                    db.CreateTable<TypeEmploiDB>();

                if (!TableExist("TypeSalarieDB"))
                    db.CreateTable<TypeSalarieDB>();

                if (!TableExist("AbscenceDB"))
                    db.CreateTable<AbscenceDB>();
                
                if (!TableExist("ModeDB"))
                    db.CreateTable<ModeDB>();

                if (!TableExist("JoursExluDB"))
                    db.CreateTable<JoursExluDB>();

                if (!TableExist("LienDB"))
                    db.CreateTable<LienDB>();
                
            }
            catch (Exception e)
            {
                // Only the message is carried over; the original exception is not attached as
                // inner exception, so its type and stack are lost to the caller.
                throw new Exception("CreerDatabase " +e.Message);
            }
        }

        /// <summary>
        /// Counts the rows of sqlite_master whose type is 'table' and whose name equals the given
        /// string, so the caller must pass the exact stored table name. Example:
        /// TableExist("VilleDB") is true once CreateTable&lt;VilleDB&gt; has created a table under
        /// that name.
        /// </summary>
        private bool TableExist(string Table)
        {
            // The empty argument array leaves the command without positional values; both
            // parameters are attached by name on the next two lines.
            var sqlCmd = db.CreateCommand("SELECT COUNT(1) FROM SQLITE_MASTER WHERE TYPE = @TYPE AND NAME = @NAME", new object[]{});
            sqlCmd.Bind("@TYPE", "table");
            sqlCmd.Bind("@NAME", Table);
            // The count can only be 0 or 1, because table names are unique within one schema.
            var resultcount = sqlCmd.ExecuteScalar<int>();
            return resultcount > 0;
        }

        /// <summary>
        /// Drops each listed table that exists, rows and all.
        /// ConfigurationTypePanneDossierCommentaireDB and ModeDB are not in this list, so their
        /// rows survive. CreerDataBase has to run again before the dropped tables can be used.
        /// </summary>
        public void SupprimerDataBase()
        {
            try
            {

                if (TableExist("JourneeAbsenceDB"))
                    db.DropTable<JourneeAbsenceDB>();

                if (TableExist("InscriptionPortableDB"))
                    db.DropTable<InscriptionPortableDB>();

                if (TableExist("DossierDB"))
                    db.DropTable<DossierDB>();

                if (TableExist("TypePanneDossierDB"))
                    db.DropTable<TypePanneDossierDB>();

                if (TableExist("PanneDB"))
                    db.DropTable<PanneDB>();

                if (TableExist("ContactSocialDB"))
                    db.DropTable<ContactSocialDB>();

                if (TableExist("FichierDB"))
                    db.DropTable<FichierDB>();

                if (TableExist("VilleDB"))
                    db.DropTable<VilleDB>();

                if (TableExist("UniteDB"))
                    db.DropTable<UniteDB>();

                if (TableExist("JourneeTravailDB"))
                    db.DropTable<JourneeTravailDB>();

                if (TableExist("TypeEmploiDB"))
                    db.DropTable<TypeEmploiDB>();

                if (TableExist("TypeSalarieDB"))
                    db.DropTable<TypeSalarieDB>();

                if (TableExist("CalendrierJourneeTravailDB"))
                    db.DropTable<CalendrierJourneeTravailDB>();

                if (TableExist("AbscenceDB"))
                    db.DropTable<AbscenceDB>();

                if (TableExist("JoursExluDB"))
                    db.DropTable<JoursExluDB>();
                if (TableExist("LienDB"))
                    db.DropTable<LienDB>();
            }
            catch (Exception e)
            {
                throw new Exception("SupprimerDataBase " + e.Message);
            }
        }

        /// <summary>
        /// Creates the registration table directly, without the existence check that CreerDataBase
        /// does.
        /// </summary>
        public void CreerTableInscription()
        {
            try
            {
                db.CreateTable<InscriptionPortableDB>();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Stores the registration so that exactly one row matches its IdPortable. With zero or
        /// several matches, the whole table is rebuilt holding only this object, with
        /// DateInscription set to now. With exactly one match, the object is written with Update,
        /// which the library matches on the primary key. The object must therefore carry the stored
        /// row's key for that update to reach it, and DateInscription is left as the caller set it.
        /// </summary>
        public void InscriptionPortable(InscriptionPortableDB inscription)
        {
            try
            {
                int i = db.Table<InscriptionPortableDB>().Where(e => e.IdPortable.Equals(inscription.IdPortable)).Count();
                if (i == 0)
                {
                    inscription.DateInscription = DateTime.Now;
                    // Dropping rather than deleting also removes rows for other IdPortable values.
                    // Example: the table holds rows for ids X and Y and Z registers; the count is
                    // 0, both rows go and only Z is inserted.
                    db.DropTable<InscriptionPortableDB>();
                    db.CreateTable<InscriptionPortableDB>();
                    db.Insert(inscription);
                }
                else if (i > 1)
                {
                    // Several rows for the same IdPortable are collapsed the same way: the table
                    // is rebuilt and only this registration is kept.
                    inscription.DateInscription = DateTime.Now;
                    db.DropTable<InscriptionPortableDB>();
                    db.CreateTable<InscriptionPortableDB>();
                    db.Insert(inscription);
                }
                else
                {
                    // Only this branch keeps the existing row; a failure in any branch comes back
                    // with the prefix "InsererInscription ".
                    db.Update(inscription);
                }

            }
            catch (Exception e)
            {
                throw new Exception("InsererInscription " + e.Message);
            }
        }

        /// <summary>
        /// Reads the flag from the row that GetInfoInscriptionPortable finds for
        /// Globals.IdTablette. When no row exists, that call returns null and reading the property
        /// throws, so the caller gets an exception prefixed "EstInscrit " and not false.
        /// </summary>
        public bool EstInscrit()
        {
            try
            {
                bool estInscrit = false;
                var inscriptionDB = GetInfoInscriptionPortable();
                estInscrit = inscriptionDB.EstInscrit;
                return estInscrit;
            }
            catch (Exception e)
            {
                throw new Exception("EstInscrit " + e.Message);
            }
        }

        /// <summary>
        /// Reads the stored authorisation flag.
        /// </summary>
        public bool EstAuthorise()
        {
            try
            {
                bool estAuthorise = false;
                // Same lookup as EstInscrit, so an unregistered device also ends in an exception,
                // prefixed "EstAuthorise ", and not in false.
                var inscriptionDB = GetInfoInscriptionPortable();
                estAuthorise = inscriptionDB.EstAutorise;

                return estAuthorise;
            }
            catch (Exception e)
            {
                throw new Exception("EstAuthorise " + e.Message);
            }
        }

        /// <summary>
        /// Copies the registration row into an InfoPortable field by field. Unlike EstInscrit, it
        /// returns null when no row matches Globals.IdTablette and does not throw.
        /// </summary>
        public InfoPortable GetInfoPortable()
        {
            try
            {
                InfoPortable infoPortable = null;
                InscriptionPortableDB inscriptionDB = null;
                inscriptionDB = GetInfoInscriptionPortable();
                if (inscriptionDB != null)
                    infoPortable = new InfoPortable()
                    {
                        NomProprio = inscriptionDB.NomUser,
                        PrenomProprio = inscriptionDB.PrenomUser,
                        TelProprio = inscriptionDB.TelephoneUser,
                        IdPortable = inscriptionDB.IdPortable,
                        MotPassePortable = inscriptionDB.MotPassePortable,
                        Email = inscriptionDB.Email,
                        Ctyp = inscriptionDB.Ctyp,
                        EstForfaitJour = inscriptionDB.EstForfaitJour,
                        EstAutorise = inscriptionDB.EstAutorise,
                        DateEmbauche = inscriptionDB.DateEmbauche,
                        Fonction = inscriptionDB.Fonction,
                        TempsPauseDejeuner = inscriptionDB.TempsPauseDejeuner
                    };

                return infoPortable;
            }
            catch (Exception e)
            {
                throw new Exception("GetInfoPortable " + e.Message);
            }
        }

        /// <summary>
        /// Selects the rows whose IdPortable equals Globals.IdTablette, so that value has to be set
        /// before any registration query. With several matches, the first one SQLite returns is
        /// used; with none, the result is null.
        /// </summary>
        public InscriptionPortableDB GetInfoInscriptionPortable()
        {
            try
            {
                InscriptionPortableDB inscriptionPortableDB = null;
                List<InscriptionPortableDB> lstInscription = db.Table<InscriptionPortableDB>().Where(e => e.IdPortable.Equals(Globals.IdTablette)).ToList();
                if (lstInscription != null && lstInscription.Count > 0)
                {
                    inscriptionPortableDB = lstInscription[0];
                    return inscriptionPortableDB;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception e)
            {
                throw new Exception("GetInfoInscriptionPortable " + e.Message);
            }
        }

        /// <summary>
        /// Empties the reference tables by dropping and recreating them. Pannes, contacts, files,
        /// working days, absence requests, registration, mode and links are left untouched. A table
        /// that does not exist is skipped rather than created, so a fresh store still needs
        /// CreerDataBase. InsererConfiguration, when run after this, finds empty tables and takes
        /// its insert-everything branches.
        /// </summary>
        public void SupprimerConfiguration()
        {
            try
            {
                if (TableExist("JourneeAbsenceDB"))
                {
                    db.DropTable<JourneeAbsenceDB>();
                    db.CreateTable<JourneeAbsenceDB>();
                }
                
                if (TableExist("ConfigurationTypePanneDossierCommentaireDB"))
                {
                    db.DropTable<ConfigurationTypePanneDossierCommentaireDB>();
                    db.CreateTable<ConfigurationTypePanneDossierCommentaireDB>();
                }

                if (TableExist("TypePanneDossierDB"))
                {
                    db.DropTable<TypePanneDossierDB>();
                    db.CreateTable<TypePanneDossierDB>();
                }

                if (TableExist("DossierDB"))
                {
                    db.DropTable<DossierDB>();
                    db.CreateTable<DossierDB>();
                }

                if (TableExist("UniteDB"))
                {
                    db.DropTable<UniteDB>();
                    db.CreateTable<UniteDB>();
                }

                if (TableExist("VilleDB"))
                {
                    db.DropTable<VilleDB>();
                    db.CreateTable<VilleDB>();
                }

                if (TableExist("TypeEmploiDB"))
                {
                    db.DropTable<TypeEmploiDB>();
                    db.CreateTable<TypeEmploiDB>();
                }

                if (TableExist("TypeSalarieDB"))
                {
                    db.DropTable<TypeSalarieDB>();
                    db.CreateTable<TypeSalarieDB>();
                }

                if (TableExist("CalendrierJourneeTravailDB"))
                {
                    db.DropTable<CalendrierJourneeTravailDB>();
                    db.CreateTable<CalendrierJourneeTravailDB>();
                }

                if (TableExist("JoursExluDB"))
                {
                    db.DropTable<JoursExluDB>();
                    db.CreateTable<JoursExluDB>();
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Loads one server configuration into the reference tables. Each helper inserts only items
        /// whose key is not stored yet, so a repeated call with the same data adds no rows.
        /// Dossiers, calendar days and links are then also rewritten in place with the incoming
        /// values.
        /// </summary>
        public void InsererConfiguration(ConfigurationApp configurationApp)
        {
            try
            {
                               
                // For salary types, comment settings, panne types, cities, units and job types, an
                // item whose key is already stored is ignored. Changes to that item's other fields
                // therefore never reach the store.
                InsererTypeSalarie(configurationApp.Salaries);
                InsererConfigurationTypePanneDossierCommentaire(configurationApp.ConfigurationTypePanneDossierCommentaires);
                InsererTypePanneDossier(configurationApp.TypesPannesDossier);
                // UpdateDossier runs before InsererDossier, so it rewrites only dossiers stored by
                // earlier calls. The new ones are inserted afterwards with their incoming values,
                // and no row is written twice.
                UpdateDossier(configurationApp.Dossiers);
                InsererDossier(configurationApp.Dossiers);
                InsererVilles(configurationApp.Villes);
                InsererUnites(configurationApp.Unites);
                InsererTypeEmploi(configurationApp.Emplois);
                // Here the order is reversed: new dates are inserted first. UpdateCalendrier then
                // rewrites every stored date in the list, the just-inserted ones included, with
                // the same values.
                InsererCalendrier(configurationApp.calendrierJourneeTravails);
                UpdateCalendrier(configurationApp.calendrierJourneeTravails);

                // Each link step has its own catch. Any failure in it, including a null Liens list
                // making ForEach throw, is swallowed, and the call still completes normally for
                // the configuration loaded above.
                try
                {
                    InsererLiensDB(configurationApp.Liens);
                }
                catch (Exception ex)
                {
                }

                try
                {
                    UpdateLiensDB(configurationApp.Liens);
                }
                catch (Exception ex)
                {
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

     
        /// <summary>
        /// Returns the panne types offered for one dossier type. GetPannes relies on the same Dtyp
        /// pairing between a dossier and its panne type.
        /// </summary>
        public List<TypePanneDossierDB> GetTypePanneSelonTypeDossier(string type)
        {
            List<TypePanneDossierDB> list;
            try
            {
                list = db.Table<TypePanneDossierDB>().Where(e => e.Dtyp.Equals(type)).ToList();
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return list;
        }

        /// <summary>
        /// Inserts only dossiers whose Dcod is not stored yet. Example: stored Dcod A and B,
        /// incoming B and C: only C is inserted. Duplicate Dcod values inside the incoming list are
        /// not collapsed, so both copies would be inserted. After that, GetDossier's
        /// SingleOrDefault throws for that code.
        /// </summary>
        private void InsererDossier(List<Dossier> dossiers)
        {
            try
            {
                List<DossierDB> dossiersdB = null;
                List<DossierDB> lstAll;
                if (dossiers != null && dossiers.Count > 0)
                {
                    lstAll = db.Table<DossierDB>().ToList();

                    if (lstAll != null && lstAll.Count > 0)
                    {
                        // The intermediate Dossier copies carry the same eight fields as the
                        // DossierDB rows built next. Id is left unset in the new rows.
                        List<Dossier> lstNull = dossiers.Where(Tpdossier => !lstAll.Any(e => e.Dcod.Equals(Tpdossier.Dcod))).Select(Tpdossier => new Dossier { Dcod = Tpdossier.Dcod, Dlib = Tpdossier.Dlib, Dtyp = Tpdossier.Dtyp, Dn1 = Tpdossier.Dn1, Dt1 = Tpdossier.Dt1, Dt9 = Tpdossier.Dt9, Db2 = Tpdossier.Db2, Db3 = Tpdossier.Db3 }).ToList();

                        if (lstNull != null && lstNull.Count > 0)
                        {
                            dossiersdB = lstNull.Select(e => new DossierDB { Dcod = e.Dcod, Dlib = e.Dlib, Dtyp = e.Dtyp, Dn1 = e.Dn1, Dt1 = e.Dt1, Dt9 = e.Dt9, Db2 = e.Db2, Db3 = e.Db3 }).ToList();
                        }
                    }
                    else
                    {
                        dossiersdB = dossiers.Select(e => new DossierDB { Dcod = e.Dcod, Dlib = e.Dlib, Dtyp = e.Dtyp, Dn1 = e.Dn1, Dt1 = e.Dt1, Dt9 = e.Dt9, Db2 = e.Db2, Db3 = e.Db3 }).ToList();

                    }

                    // Passing true runs all the inserts in one transaction, so a failure stores
                    // none of this batch.
                    if (dossiersdB != null && dossiersdB.Count > 0)
                        db.InsertAll(dossiersdB, true);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Joins incoming dossiers with stored ones on Dcod and writes back the incoming label,
        /// type and data fields. The stored Id and Dcod are kept so UpdateAll reaches the existing
        /// rows. Incoming dossiers with no stored match produce nothing here.
        /// </summary>
        private void UpdateDossier(List<Dossier> dossiers)
        {
            try
            {
                if (dossiers != null && dossiers.Count > 0)
                {
                  
                    List<DossierDB> all = db.Table<DossierDB>().ToList();
                    if (all!= null && all.Count > 0)
                    {
                        // Example: stored row Id 7, Dcod C, Dlib "old"; incoming Dcod C, Dlib
                        // "new"; the written row is Id 7, Dcod C, Dlib "new". Update writes every
                        // column, so a DossierDB column not set in this initializer would be reset
                        // to its default.
                        List<DossierDB> lstupdate = dossiers.Join(all, dossierSollo => dossierSollo.Dcod, dossierDB_ => dossierDB_.Dcod, (dossierSollo, dossierDB_) => new DossierDB {Id=dossierDB_.Id,Dcod = dossierDB_.Dcod, Dlib = dossierSollo.Dlib, Dtyp = dossierSollo.Dtyp, Dn1 = dossierSollo.Dn1, Dt1 = dossierSollo.Dt1, Dt9 = dossierSollo.Dt9, Db2 = dossierSollo.Db2, Db3 = dossierSollo.Db3}).ToList();
                        if(lstupdate != null && lstupdate.Count > 0)
                        {
                            // All the rewritten dossiers go in one transaction.
                            db.UpdateAll(lstupdate,true);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Panne types are matched on the server id: the incoming id is compared with the stored
        /// idext. The local id of TypePanneDossierDB is separate. PanneDB.idPanne points to that
        /// local id in GetPannes, while GetPanne sends idext back to the server as Panne.id.
        /// </summary>
        private void InsererTypePanneDossier(List<TypePanneDossier> types)
        {
            try
            {

                if (types != null && types.Count > 0)
                {
                    List<TypePanneDossierDB> Tpmodels = null;
                    List<TypePanneDossierDB> lstAll = db.Table<TypePanneDossierDB>().ToList();

                    if (lstAll != null && lstAll.Count > 0)
                    {

                        // Example: stored idext 3 and 5, incoming ids 3, 4 and 5: only 4 becomes a
                        // new row, with idext 4; types 3 and 5 keep their stored label and Dtyp.
                        List<TypePanneDossier> lstNull = types.Where(Tpdossier => !lstAll.Any(TpDossierDB => Tpdossier.id == TpDossierDB.idext)).Select(Tpdossier => new TypePanneDossier { id = Tpdossier.id, Dtyp = Tpdossier.Dtyp, Libelle = Tpdossier.Libelle}).ToList();

                        if (lstNull != null && lstNull.Count > 0)
                        {
                            Tpmodels = lstNull.Select(e => new TypePanneDossierDB { idext =e.id,Dtyp = e.Dtyp, Libelle = e.Libelle}).ToList();
                        }
                    }
                    else
                    {
                        Tpmodels = types.Select(e => new TypePanneDossierDB { idext = e.id, Dtyp = e.Dtyp, Libelle = e.Libelle }).ToList();
                    }

                    // Insertion runs in one transaction and is skipped when nothing is new.
                    if (Tpmodels != null && Tpmodels.Count > 0)
                        db.InsertAll(Tpmodels, true);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Same insert-if-absent scheme for the comment settings: the incoming Id is compared with
        /// the stored idext. The panne reference is kept in idpanne, which
        /// EstObligatoireCommentairePanne later searches.
        /// </summary>
        private void InsererConfigurationTypePanneDossierCommentaire(List<ConfigurationTypePanneDossierCommentaire> lst)
        {
            try
            {

                if (lst != null && lst.Count > 0)
                {
                    List<ConfigurationTypePanneDossierCommentaireDB> Tpmodels = null;
                    List<ConfigurationTypePanneDossierCommentaireDB> lstAll = db.Table<ConfigurationTypePanneDossierCommentaireDB>().ToList();

                    if (lstAll != null && lstAll.Count > 0)
                    {

                        // This projection already builds DB rows; the next Select copies them
                        // again, field for field, before the insert.
                        List<ConfigurationTypePanneDossierCommentaireDB> lstNull = lst.Where(conf => !lstAll.Any(TpDossierDB => conf.Id == TpDossierDB.idext)).Select(conf => new ConfigurationTypePanneDossierCommentaireDB { idext = conf.Id, idpanne = conf.IdPanne }).ToList();

                        if (lstNull != null && lstNull.Count > 0)
                        {
                            Tpmodels = lstNull.Select(e => new ConfigurationTypePanneDossierCommentaireDB { idext = e.idext, idpanne = e.idpanne }).ToList();
                        }
                    }
                    else
                    {
                        Tpmodels = lst.Select(e => new ConfigurationTypePanneDossierCommentaireDB { idext = e.Id, idpanne = e.IdPanne }).ToList();
                    }

                    if (Tpmodels != null && Tpmodels.Count > 0)
                        db.InsertAll(Tpmodels, true);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
             
        }

        /// <summary>
        /// Looks up one dossier by Dcod. The result is null when the code is absent, and
        /// SingleOrDefault throws when two rows share the code.
        /// </summary>
        public DossierDB GetDossier(string code)
        {
            try
            {
                DossierDB dossierDB = null;
                dossierDB = db.Table<DossierDB>().Where(e => e.Dcod.Equals(code)).SingleOrDefault();

                return dossierDB;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Looks up by the local Id, not by Dcod; the result is null when absent.
        /// </summary>
        public DossierDB GetDossierById(int Id)
        {
            try
            {
                DossierDB dossierDB = null;
                dossierDB = db.Table<DossierDB>().Where(e => e.Id == Id).SingleOrDefault();

                return dossierDB;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Same query as GetDossier. InsererJourneeDeSollo uses this one to turn a day's Dcod into
        /// a local dossier Id.
        /// </summary>
        public DossierDB GetDossierByDcod(string Id)
        {
            try
            {
                DossierDB dossierDB = null;
                dossierDB = db.Table<DossierDB>().Where(e => e.Dcod.Equals(Id)).SingleOrDefault();

                return dossierDB;
            }
            catch (Exception e)
            {
                throw e;
            }
        }


        /// <summary>
        /// There is no ORDER BY, so the rows come back in whatever order SQLite returns them.
        /// </summary>
        public List<DossierDB> GetDossiers()
        {
            try
            {
                return db.Table<DossierDB>().ToList();
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Saves a panne with its attached files. id 0 means new: the row is inserted and the files
        /// are linked through panne.id, so they depend on the insert having filled that id.
        /// Otherwise the row is updated and its files are replaced: every Source 2 FichierDB with
        /// this IdParent is deleted, then the given list is inserted. Passing null or an empty list
        /// on an update leaves the panne with no files.
        /// </summary>
        public PanneDB SauvegarderPanne(PanneDB panne, List<FichierDB> fichiers)
        {
            try
            {
                if (panne.id == 0)
                {
                    db.Insert(panne);
                    InsererFichiersPannes(panne, fichiers);
                }
                else
                {
                    db.Update(panne);
                    DeleteFichierDBPanne(panne);
                    InsererFichiersPannes(panne, fichiers);
                }

                return panne;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        private void InsererFichiersPannes(PanneDB panne, List<FichierDB> fichiers)
        {
            if (fichiers != null && fichiers.Count > 0)
            {
                // New FichierDB objects are built rather than inserting the given ones, so the
                // given objects' IdParent, Source and key are ignored. Source 2 tags a panne file;
                // Source 1 tags a contact file in the same table.
                List<FichierDB> lstFichiers = fichiers.Select(e => new FichierDB { IdParent = panne.id, NomFichier = e.NomFichier, Base64Fichier = e.Base64Fichier, Source=2 }).ToList();
                db.InsertAll(lstFichiers, true);
            }

        }

        /// <summary>
        /// Deletes the panne's files one row at a time, outside any transaction. Any error is
        /// swallowed, so a failed cleanup still lets the caller go on and insert the new file set.
        /// </summary>
        private void DeleteFichierDBPanne(PanneDB panne)
        {
            try
            {
                var lst = db.Table<FichierDB>().Where(e => e.IdParent == panne.id && e.Source == 2).ToList();

                foreach (var item in lst)
                {
                    db.Delete(item);
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Files go first, then the panne row. Errors in the file deletion are swallowed inside
        /// DeleteFichierDBPanne, so the panne can be deleted while some of its files remain.
        /// </summary>
        public void DeletePanne(PanneDB panne)
        {
            try
            {
                DeleteFichierDBPanne(panne);
                db.Delete(panne);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Writes the row by its primary key and does not touch the attached files.
        /// </summary>
        public void UpdatePanne(PanneDB panne)
        {
            try
            {
                db.Update(panne);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public List<PanneDB> GetPannesDB()
        {
            try
            {
                return db.Table<PanneDB>().ToList();
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Builds the list shown to the user. Each panne is paired with its dossier
        /// (PanneDB.idDossierDB = DossierDB.Id) and its type (PanneDB.idPanne =
        /// TypePanneDossierDB.id), and only pairs whose dossier and type share Dtyp are kept. A
        /// panne whose dossier or type is missing drops out. The result is null, not an empty list,
        /// when no panne is stored.
        /// </summary>
        public List<PanneDisplay> GetPannes()
        {
            try
            {
                List<DossierDB> dossierDBs = db.Table<DossierDB>().ToList();
                List<TypePanneDossierDB> typepannes = db.Table<TypePanneDossierDB>().ToList();
                List<PanneDB> pannes = db.Table<PanneDB>().ToList();
                List<PanneDisplay> panneDisplays = null;



                if (dossierDBs != null && pannes != null && pannes.Count > 0)
                {
                    // The three from clauses form a cross product filtered in memory. Example: 4
                    // pannes, 10 types and 30 dossiers give 1200 combinations tested.
                    panneDisplays = (from pan in pannes
                                     from typpannes in typepannes
                                     from dossiers in dossierDBs
                                     where (dossiers.Id == pan.idDossierDB && typpannes.id == pan.idPanne && dossiers.Dtyp.Equals(typpannes.Dtyp))
                                     select new PanneDisplay
                                     {
                                         // The display description is the dossier's label; idDB
                                         // keeps the local panne id, so the row can be passed back
                                         // to the panne methods.
                                         LibellePanne = typpannes.Libelle,
                                         DatePanne = pan.datePanne,
                                         Dcod = dossiers.Dcod,
                                         Dtyp = dossiers.Dtyp,
                                         Description = dossiers.Dlib,
                                         Synchronise = pan.Synchronise,
                                         idDB = pan.id
                                     }).ToList();

                }

                return panneDisplays;
            }
            catch (Exception e)
            {
                throw new Exception("GetPannes " + e.Message);
            }
        }

        /// <summary>
        /// A panne's files are the FichierDB rows whose IdParent is its id and whose Source is 2.
        /// </summary>
        public List<FichierDB> GetFichierPanne(PanneDB panne)
        {
            try
            {
                var lstFichier = db.Table<FichierDB>().Where(e => e.IdParent == panne.id && e.Source == 2).ToList();
                return lstFichier;

            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Rebuilds the outgoing Panne for one stored panne: dossier code, comment, material
        /// detail, both dates, local id and the server id (idext) of its type. Single throws when
        /// no combination matches, for example when the panne, its dossier or its type is missing.
        /// The caller then sees an exception prefixed "GetPanne ".
        /// </summary>
        public Panne GetPanne(PanneDB panneDB)
        {
            try
            {
                List<DossierDB> dossierDBs = db.Table<DossierDB>().ToList();
                List<PanneDB> pannes = db.Table<PanneDB>().ToList();
                List<TypePanneDossierDB> typepannes = db.Table<TypePanneDossierDB>().ToList();

                Panne panne = null;

                if (dossierDBs != null && pannes != null && typepannes != null && pannes.Count > 0)
                {
                     panne = (from pan in pannes
                                                         from typpannes in typepannes
                                                         from dossiers in dossierDBs
                                                         where (dossiers.Id == pan.idDossierDB && typpannes.id == pan.idPanne && pan.id == panneDB.id)
                                                         select new Panne
                                                         {
                                                             Dcod = dossiers.Dcod,
                                                             Commentraire = pan.Commentraire,
                                                             DetaitMateriel = pan.DetaitMateriel,
                                                             DatePanne = pan.datePanne,
                                                             DateSaisie = pan.DateSaisie,
                                                             idPanneDb = pan.id,
                                                             id = typpannes.idext,
                                                             fichiers = GetFichierPanne(pan).Select(e => new Fichier { NomFichier = e.NomFichier, Base64Fichier = e.Base64Fichier }).ToList()
                                                         }).Single();

                    // The files are read again from the Source 2 rows for panneDB.id, and that
                    // list replaces the one set inside the query.
                    if (panne != null)
                    {
                        List<FichierDB> lstFichierDBs = GetFichierPanne(panneDB);
                        panne.fichiers = lstFichierDBs.Select(e=>new Fichier {NomFichier= e.NomFichier,Base64Fichier=e.Base64Fichier}).ToList();
                    }
                }

                return panne;
            }
            catch (Exception e)
            {
                throw new Exception("GetPanne " + e.Message);
            }
        }

        /// <summary>
        /// Collects every panne whose Synchronise is false, paired with its dossier and type, in
        /// the Panne form sent to the server, with its files attached. Unlike GetPannes, no Dtyp
        /// match between the dossier and the type is required here. The result is null when no
        /// panne is stored at all, and an empty list when every panne is already synchronised.
        /// </summary>
        public List<Panne> GetPannesASynchroniser()
        {
            try
            {
                List<DossierDB> dossierDBs = db.Table<DossierDB>().ToList();
                List<PanneDB> pannes = db.Table<PanneDB>().ToList();
                List<TypePanneDossierDB> typepannes = db.Table<TypePanneDossierDB>().ToList();

                List<Panne> panne = null;


                if (dossierDBs != null && pannes != null && typepannes != null && pannes.Count > 0)
                {
                    // GetFichierPanne runs one query for each matching panne, inside this
                    // in-memory join.
                    panne = (from dossiers in dossierDBs
                                          from pan in pannes
                                          from typpannes in typepannes
                                          where (pan.Synchronise==false && dossiers.Id == pan.idDossierDB && typpannes.id == pan.idPanne)
                                          select new Panne
                                          {
                                              Dcod = dossiers.Dcod,
                                              Commentraire = pan.Commentraire,
                                              DetaitMateriel = pan.DetaitMateriel,
                                              DatePanne = pan.datePanne,
                                              DateSaisie = pan.DateSaisie,
                                              id = typpannes.idext,
                                              idPanneDb = pan.id,
                                              fichiers = GetFichierPanne(pan).Select(e => new Fichier { NomFichier = e.NomFichier, Base64Fichier = e.Base64Fichier }).ToList()
                                          }).ToList();

                }

                return panne;
            }
            catch (Exception e)
            {
                throw new Exception("GetPannesASynchroniser " + e.Message);
            }
        }

        /// <summary>
        /// Sets Synchronise to true on each stored panne whose id appears in the list. The written
        /// rows are rebuilt from the stored values, so the other fields of the given objects are
        /// ignored, and ids not found in the store are skipped.
        /// </summary>
        public List<PanneDB> UpdatePanneSynchronise(List<PanneDB> pannes)
        {
            List<PanneDB> panneASynchroniser = null;
            try
            {
                List<PanneDB> lstPannes = null;
                lstPannes = db.Table<PanneDB>().ToList();

                var lstUpdate = (from LstPanne in pannes
                                  from LstDb in lstPannes
                                  where LstDb.id == LstPanne.id
                                  select new PanneDB
                                  {
                                      // Every column written comes from the stored row LstDb. A
                                      // new PanneDB column would have to be copied here, or Update
                                      // would reset it to its default.
                                      id = LstDb.id,
                                      idDossierDB = LstDb.idDossierDB,
                                      idPanne = LstDb.idPanne,
                                      Commentraire = LstDb.Commentraire,
                                      DetaitMateriel = LstDb.DetaitMateriel,
                                      datePanne = LstDb.datePanne,
                                      DateSaisie = LstDb.DateSaisie,
                                      Synchronise = true
                                  }).ToList();


                // All the flag updates share one transaction.
                db.UpdateAll(lstUpdate, true);




                return panneASynchroniser;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Saves a contact message with its files. A new message (Id 0) gets DateMessage set to now
        /// and is inserted. An existing one is updated, keeping whatever DateMessage it carries,
        /// and its Source 1 files are replaced by the given list.
        /// </summary>
        public ContactSocialDB SaveContactSocial(ContactSocialDB contactSocial, List<FichierDB> fichiers)
        {
            try
            {
                if (contactSocial.Id == 0)
                {
                    contactSocial.DateMessage = DateTime.Now;
                    db.Insert(contactSocial);
                    InsertFichierDB(contactSocial, fichiers);
                }
                else
                {
                    db.Update(contactSocial);
                    DeleteFichierDBContactDb(contactSocial);
                    InsertFichierDB(contactSocial, fichiers);
                }

                return contactSocial;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Links the new file rows to contactSocial.Id with Source 1. Errors are swallowed, so the
        /// message stays saved even when its files fail to insert.
        /// </summary>
        private void InsertFichierDB(ContactSocialDB contactSocial, List<FichierDB> fichiers)
        {
            try
            {
                if (fichiers != null && fichiers.Count > 0)
                {
                    var fichiersdB = fichiers.Select(e => new FichierDB { IdParent = contactSocial.Id, NomFichier = e.NomFichier, Base64Fichier = e.Base64Fichier, Source = 1 }).ToList();

                    db.InsertAll(fichiersdB, true);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The message row is deleted first. Its files are then found through contact.Id, which the
        /// object still holds after the delete.
        /// </summary>
        public void DeleteContactDB(ContactSocialDB contact)
        {
            try
            {
                db.Delete(contact);
                DeleteFichierDBContactDb(contact);
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }

        private void DeleteFichierDBContactDb(ContactSocialDB contactSocial)
        {
            try
            {
                var lst = db.Table<FichierDB>().Where(e => e.IdParent == contactSocial.Id && e.Source == 1).ToList();

                foreach (var item in lst)
                {
                    db.Delete(item);
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Returns only the unsynchronised messages; the query is the same as in
        /// GetContactSocialsASynchroniser.
        /// </summary>
        public List<ContactSocialDB> GetListContactSocial()
        {
            List<ContactSocialDB> contactSocialDBs = null;
            try
            {
                contactSocialDBs = db.Table<ContactSocialDB>().Where(e => e.Synchronise == false).ToList();


            }
            catch (Exception e)
            {
                throw e;
            }

            return contactSocialDBs;
        }

        public List<FichierDB> GetFichierContactDB(ContactSocialDB contactSocial)
        {
            try
            {
                var lstFichier = db.Table<FichierDB>().Where(e => e.IdParent == contactSocial.Id && e.Source == 1).ToList();
                return lstFichier;

            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public List<ContactSocialDB> GetContactSocialsASynchroniser()
        {
            try
            {
                List<ContactSocialDB> contacts = null;
                contacts = db.Table<ContactSocialDB>().Where(e => e.Synchronise == false).ToList();
                return contacts;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Marks each message with its own Update, outside any transaction. If one fails, the
        /// messages before it stay marked, and the exception propagates with its stack kept by the
        /// bare throw.
        /// </summary>
        public void ContactSocialsSynchronise(List<ContactSocialDB> lst)
        {
            try
            {

                foreach (var contactSocial in lst)
                {
                    UpdateContactSocialSynchronise(contactSocial);
                }
            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// The flag is set on the caller's object before the write, so the object reads Synchronise
        /// true even if the Update then throws.
        /// </summary>
        public void UpdateContactSocialSynchronise(ContactSocialDB contactSocial)
        {
            try
            {
                contactSocial.Synchronise = true;
                db.Update(contactSocial);
            }
            catch (Exception e)
            {
                throw e;
            }
        }


        /// <summary>
        /// Cities are keyed by the server id, stored directly as VilleDB.Id. Only ids not yet
        /// stored are inserted, and existing cities keep their stored label, postcode, location and
        /// zone.
        /// </summary>
        private void InsererVilles(List<Ville> villes)
        {
            try
            {
                List<VilleDB> villeDBs = null;
                List<VilleDB> lstAll = null;
                if (villes != null && villes.Count > 0)
                {
                    lstAll = db.Table<VilleDB>().ToList();
                    if (lstAll != null && lstAll.Count > 0)
                    {
                        // Example: stored Ids 1 and 2, incoming 2 and 3: only 3 is inserted, and
                        // city 2 keeps its stored fields even when the incoming ones differ.
                        List<Ville> lstNull = villes.Where(TpVilles => !lstAll.Any(e => e.Id == TpVilles.id)).Select(TpVilles => new Ville { id = TpVilles.id, Libelle = TpVilles.Libelle, LibelleCP = TpVilles.LibelleCP, CP = TpVilles.CP, Localisation = TpVilles.Localisation, Zone = TpVilles.Zone }).ToList();

                        if (lstNull != null && lstNull.Count > 0)
                        {
                            villeDBs = lstNull.Select(e => new VilleDB { Id = e.id, Libelle = e.Libelle, LibelleCP = e.LibelleCP, CP = e.CP, Localisation = e.Localisation, Zone = e.Zone }).ToList();
                        }
                    }
                    else
                    {
                        villeDBs = villes.Select(e => new VilleDB { Id = e.id, Libelle = e.Libelle, LibelleCP = e.LibelleCP, CP = e.CP, Localisation = e.Localisation, Zone = e.Zone }).ToList();
                    }

                    if (villeDBs != null && villeDBs.Count > 0)
                        db.InsertAll(villeDBs, true);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
            }
        }

        public List<VilleDB> GetVilles()
        {
            try
            {
                return db.Table<VilleDB>().ToList();
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
            }
        }

        /// <summary>
        /// FirstOrDefault gives null when no city has the id.
        /// </summary>
        public VilleDB GetVille(int Id)
        {
            try
            {
                return db.Table<VilleDB>().Where(e => e.Id == Id).FirstOrDefault();
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Units follow the same scheme as cities: the server Id is stored as UniteDB.Id, new ids
        /// are inserted, and stored labels are never updated.
        /// </summary>
        private void InsererUnites(List<Unite> unites)
        {
            try
            {
                List<UniteDB> lstAll = null;
                List<UniteDB> unitdbs = null;
                if (unites != null && unites.Count > 0)
                {
                    lstAll = db.Table<UniteDB>().ToList();

                    if (lstAll != null && lstAll.Count > 0)
                    {
                        List<Unite> lstNull = unites.Where(Tpunit => !lstAll.Any(e => e.Id == Tpunit.Id)).Select(Tpunit => new Unite { Id = Tpunit.Id, Libelle = Tpunit.Libelle }).ToList();

                        if (lstNull != null && lstNull.Count > 0)
                        {
                            unitdbs = lstNull.Select(e => new UniteDB { Id = e.Id, Libelle = e.Libelle }).ToList();
                        }
                    }
                    else
                    {
                        unitdbs = unites.Select(e => new UniteDB { Id = e.Id, Libelle = e.Libelle }).ToList();
                    }

                    if (unitdbs != null && unitdbs.Count > 0)
                        db.InsertAll(unitdbs, true);
                }

            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
            }
        }

        public List<UniteDB> GetUnites()
        {
            try
            {
                return db.Table<UniteDB>().ToList();
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Unlike the other getters, any query error is swallowed here, so null means either that
        /// no unit has the id or that the read failed.
        /// </summary>
        public UniteDB GetUnite(int Id)
        {
            UniteDB unite = null;

            try
            {
                unite = db.Table<UniteDB>().Where(e => e.Id == Id).FirstOrDefault();
            }
            catch (Exception e)
            {

            }

            return unite;
        }

        /// <summary>
        /// Inserts the row as given, with no check for a row already holding the same day.
        /// </summary>
        public void InsererJourneeExclue(JoursExluDB date)
        {
            try
            {
                db.Insert(date);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Updates by primary key in one transaction. Rows whose key is not stored are not added by
        /// this call.
        /// </summary>
        public void UpdateJourneesExclues(List<JoursExluDB> journees)
        {
            try
            {
                db.UpdateAll(journees,true);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public List<JoursExluDB> GetListJourneeExclue()
        {
            try
            {
                return db.Table<JoursExluDB>().ToList();
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Replaces server-sourced working days with the list received. Rows already marked
        /// EstSynchronise are deleted first, so days entered on the device and not yet sent
        /// survive. Each non-absence day is then turned into a JourneeTravailDB marked
        /// synchronised. It is kept only when JourneeTravailDejaSaisie accepts its date, and all
        /// kept rows are inserted together at the end.
        /// </summary>
        public void InsererJourneeDeSollo(List<Journee> journees)
        {
            try
            {
                List<JourneeTravailDB> journeeTravailDBs = null;
                JourneeTravailDB journeeTravailDB = null;
                Journee journeeExist = null;
                List<Journee> journeesAjout = null;

                //Supprimer les journeé déjà synchronisé et non modifié
                List<JourneeTravailDB> lstdejaSynchro = null;

                try
                {
                    // A failed read here is ignored and simply skips the deletion below.
                    lstdejaSynchro = db.Table<JourneeTravailDB>().Where(e => e.EstSynchronise).ToList();

                }
                catch (Exception)
                {
                }

                // These deletions run one by one, outside the later insert transaction, so if the
                // loop below throws, these rows are already gone.
                if (lstdejaSynchro != null && lstdejaSynchro.Count > 0)
                {
                    foreach (var item in lstdejaSynchro)
                    {
                        db.Delete(item);
                    }
                }

                if (journees != null && journees.Count > 0)
                {
                    // Absence entries are left out here. The same list is searched further down
                    // for an absence on the same date, and InsererAbsenceDeSollo stores those
                    // entries.
                    journeesAjout = journees.Where(e => !e.EstJourneeAbsence).ToList();

                    if (journeesAjout != null && journeesAjout.Count > 0)
                    {
                        //Insérer dans la base de donnée
                        journeeTravailDBs = new List<JourneeTravailDB>();
                        foreach (Journee journee in journeesAjout)
                        {
                            DossierDB dossierDB = null;
                            int idDossierDB = 0;

                            try
                            {
                                // A missing or duplicated Dcod ends in an exception that is
                                // swallowed, leaving the day's IdDossier at 0.
                                dossierDB = GetDossierByDcod(journee.Dcod);
                                idDossierDB = dossierDB.Id;
                            }
                            catch (Exception)
                            {

                            }

                            journeeTravailDB = new JourneeTravailDB();
                            journeeTravailDB.Date = journee.Date;
                            journeeExist = null;
                            // The day is accepted only when no working day is stored for that date
                            // and the date is not a full-day absence in JourneeAbsenceDB.
                            // Synchronised rows were just deleted, so a stored row here is an
                            // unsent local day, and it wins over the server's. Rows are inserted
                            // only after the loop, so two incoming days with the same date both
                            // pass. A full-day absence blocks the date only if
                            // InsererAbsenceDeSollo has already stored it.
                            if (JourneeTravailDejaSaisie(journeeTravailDB))
                            {
                                try
                                {
                                    // First throws when the list holds no absence for this date;
                                    // that is caught, and journeeExist stays null.
                                    journeeExist = journees.Where(e => e.EstJourneeAbsence && e.Date == journee.Date).First();
                                }
                                catch (Exception)
                                {
                                }

                                journeeTravailDB.EstSynchronise = true;
                                journeeTravailDB.IdDossier = idDossierDB;
                                journeeTravailDB.TypeEmploi = journee.typeJourne;

                                if (journee.idVilleChantier.HasValue)
                                    journeeTravailDB.IdVille = journee.idVilleChantier.Value;

                                // Morning loadings are copied only when the extra morning time is
                                // positive, and at most the first two. Example:
                                // TempsAdditionnelMatin 0 with two loadings stores none; 30 with
                                // three loadings stores entries 0 and 1 and drops the third.
                                if (journee.TempsAdditionnelMatin > 0)
                                {
                                    if (journee.informationChargementsMatin != null && journee.informationChargementsMatin.Count > 0)
                                    {
                                        journeeTravailDB.IdUniteChargementMatin = journee.informationChargementsMatin[0].IdUnite;
                                        journeeTravailDB.QuantiteChargementMatin = journee.informationChargementsMatin[0].Quantite;
                                        journeeTravailDB.CommentaireChargementMatin = journee.informationChargementsMatin[0].Commentaire;

                                        if (journee.informationChargementsMatin.Count > 1)
                                        {
                                            journeeTravailDB.IdUniteChargementMatin1 = journee.informationChargementsMatin[1].IdUnite;
                                            journeeTravailDB.QuantiteChargementMatin1 = journee.informationChargementsMatin[1].Quantite;
                                            journeeTravailDB.CommentaireChargementMatin1 = journee.informationChargementsMatin[1].Commentaire;
                                        }
                                    }
                                }

                                // The evening follows the same rule: positive extra time, and at
                                // most the first two loadings.
                                if (journee.TempsAdditionnelSoir > 0)
                                {
                                    if (journee.informationChargementsSoir != null && journee.informationChargementsSoir.Count > 0)
                                    {
                                        journeeTravailDB.IdUniteChargementSoir = journee.informationChargementsSoir[0].IdUnite;
                                        journeeTravailDB.QuantiteChargementSoir = journee.informationChargementsSoir[0].Quantite;
                                        journeeTravailDB.CommentaireChargementSoir = journee.informationChargementsSoir[0].Commentaire;

                                        if (journee.informationChargementsSoir.Count > 1)
                                        {
                                            journeeTravailDB.IdUniteChargementSoir1 = journee.informationChargementsSoir[1].IdUnite;
                                            journeeTravailDB.QuantiteChargementSoir1 = journee.informationChargementsSoir[1].Quantite;
                                            journeeTravailDB.CommentaireChargementSoir1 = journee.informationChargementsSoir[1].Commentaire;
                                        }
                                    }
                                }

                                journeeTravailDB.TempsAdditionnelMatin = journee.TempsAdditionnelMatin;
                                journeeTravailDB.TempsAdditionnelSoir = journee.TempsAdditionnelSoir;

                                // ConduiteMatin, HeureMatin, HeureApresMidi and ConduiteSoir are
                                // read without a null check. A null one throws, and the whole
                                // method fails after the deletions above.
                                journeeTravailDB.DebutConduiteMatin = journee.ConduiteMatin.Debut;
                                journeeTravailDB.FinConduiteMatin = journee.ConduiteMatin.Fin;

                                journeeTravailDB.DebutMatin = journee.HeureMatin.Debut;
                                journeeTravailDB.FinMatin = journee.HeureMatin.Fin;

                                journeeTravailDB.PauseRepas = journee.PauseRepas;
                                journeeTravailDB.SurChantier = journee.SurChantier;

                                journeeTravailDB.DebutAprem = journee.HeureApresMidi.Debut;
                                journeeTravailDB.FinAprem = journee.HeureApresMidi.Fin;

                                journeeTravailDB.DebutConduiteSoir = journee.ConduiteSoir.Debut;
                                journeeTravailDB.FinConduiteSoir = journee.ConduiteSoir.Fin;

                                journeeTravailDB.CommentaireVille = journee.CommentaireVilleChantier;
                                journeeTravailDB.Commentaire = journee.Commentaire;

                                // Both halves start as worked before the absence rules below
                                // adjust them.
                                journeeTravailDB.EstTravailMatin = true;
                                journeeTravailDB.EstTravailMidi = true;

                                // An absence entry for the same date in the incoming list takes
                                // precedence: it clears the half it marks absent and leaves the
                                // other worked. Without such an entry, the day's own absence flags
                                // are inverted. Example: an entry with AbsenceMatin true and
                                // AbsenceAprem false gives EstTravailMatin false and
                                // EstTravailMidi true.
                                if (journeeExist != null)
                                {
                                    if (journeeExist.AbsenceMatin)
                                        journeeTravailDB.EstTravailMatin = false;

                                    if (journeeExist.AbsenceAprem)
                                        journeeTravailDB.EstTravailMidi = false;
                                }
                                else
                                {
                                    journeeTravailDB.EstTravailMatin = !journee.AbsenceMatin;
                                    journeeTravailDB.EstTravailMidi = !journee.AbsenceAprem;
                                }

                                journeeTravailDB.EstValide = journee.EstValide;

                                journeeTravailDBs.Add(journeeTravailDB);
                            }
                        }

                        if (journeeTravailDBs.Count > 0)
                        {
                            // One transaction covers every accepted day.
                            db.InsertAll(journeeTravailDBs, true);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Converts each stored day that is not yet synchronised through
        /// Globals.ConvertirJourneeTravailDBToJourneeTravail, in ascending date order taken from
        /// GetJourneesTravailDB. Days loaded by InsererJourneeDeSollo are marked synchronised and
        /// never appear here. The result is null, not an empty list, when nothing is pending.
        /// </summary>
        public List<Journee> GetJourneesTravailNonSynchro()
        {
            List<Journee> journees = null;

            try
            {
                List<JourneeTravailDB> journeeTravailDBs = null;
                List<JourneeTravailDB> journeesNonSynchro = null;
                Journee journee = null;
                List<InformationChargement> chargementMatin = null;
                InformationChargement chargementMatin1 = null;

                List<InformationChargement> chargementSoir = null;
                InformationChargement chargementSoir1 = null;

                TempsTravail ConduiteMatin = null;
                TempsTravail ConduiteSoir = null;

                DossierDB dossierDB = null;
                string Dcod;

                journeeTravailDBs = GetJourneesTravailDB();

                if (journeeTravailDBs != null && journeeTravailDBs.Count > 0)
                {
                    journeesNonSynchro = journeeTravailDBs.Where(x => !x.EstSynchronise).ToList();

                    if (journeesNonSynchro != null && journeesNonSynchro.Count > 0)
                    {
                        journees = new List<Journee>();
                        foreach (JourneeTravailDB item in journeesNonSynchro)
                        {
                            journee = Globals.ConvertirJourneeTravailDBToJourneeTravail(item);
                            journees.Add(journee);
                        }
                    }
                }

            }
            catch (Exception e)
            {
                throw e;
            }

            return journees;
        }

        /// <summary>
        /// All working days, sorted by Date ascending in the SQL query.
        /// </summary>
        public List<JourneeTravailDB> GetJourneesTravailDB()
        {
            List<JourneeTravailDB> journeesTravailDBs = null;
            try
            {
                journeesTravailDBs = db.Table<JourneeTravailDB>().OrderBy(e => e.Date).ToList();
            }
            catch (Exception e)
            {
                throw e;
            }

            return journeesTravailDBs;
        }

        /// <summary>
        /// First throws when no row has the id, and the exception goes back to the caller.
        /// </summary>
        public JourneeTravailDB GetJourneeTravailDB(int id)
        {

            JourneeTravailDB journeeTravailDB = null;

            try
            {
                journeeTravailDB = db.Table<JourneeTravailDB>().Where(e => e.Id == id).First();
            }
            catch (Exception e)
            {
                throw e;
            }
            return journeeTravailDB;
        }

        public JourneeTravailDB InsererJourneeTravailDB(JourneeTravailDB journeeTravail)
        {
            try
            {
                db.Insert(journeeTravail);
                return journeeTravail;
            }
            catch (Exception ex)
            {
                throw new Exception("Inserer journée: " + ex.Message);
            }
            finally
            {

            }
        }

        /// <summary>
        /// Returns true when the date is free to take a new working day: no JourneeTravailDB row on
        /// that date and no full-day absence. Trace: a row exists gives false; no row and an
        /// absence with both Matin and ApresMidi set gives false; no row and a half-day absence
        /// gives true; no row and no absence gives true. A failed absence lookup counts as no
        /// absence.
        /// </summary>
        public bool JourneeTravailDejaSaisie(JourneeTravailDB journee)
        {
            bool result = false;
            int nbr = 0;

            try
            {

                // Dates are compared as full DateTime values, time of day included.
                nbr = db.Table<JourneeTravailDB>().Where(e => e.Date == journee.Date).Count();

                if (nbr == 0)
                {
                    JourneeAbsenceDB journeeAbsence = null;
                    try
                    {
                        journeeAbsence = GetJourneeAbsence(journee.Date);
                    }
                    catch (Exception ex)
                    {

                    }

                    if (journeeAbsence != null)
                    {
                        if (journeeAbsence.Matin && journeeAbsence.ApresMidi)
                        {
                            result = false;
                        }
                        else
                        {
                            result = true;
                        }

                    }
                    else
                    {
                        result = true;
                    }
                }



            }
            catch (Exception e)
            {
                throw e;
            }

            return result;
        }

        public JourneeTravailDB UpdateJourneeTravailDB(JourneeTravailDB journeeTravail)
        {
            try
            {
                db.Update(journeeTravail);
                return journeeTravail;
            }
            catch (Exception e)
            {
                throw new Exception("Update journée: " + e.Message);
            }
            finally
            {

            }

        }

        /// <summary>
        /// Job types are keyed by the server Id, stored as TypeEmploiDB.Id, and inserted only when
        /// absent. The four display flags are copied only on the first insert, so later server
        /// changes to them do not reach stored rows.
        /// </summary>
        private void InsererTypeEmploi(List<TypeEmploi> Emplois)
        {
            try
            {
                List<TypeEmploiDB> lstAll = null;
                List<TypeEmploiDB> typeEmploiDBs = null;
                if (Emplois != null && Emplois.Count > 0)
                {
                    lstAll = db.Table<TypeEmploiDB>().ToList();

                    if (lstAll != null && lstAll.Count > 0)
                    {
                        List<TypeEmploi> lstNull = Emplois.Where(Tpemplois => !lstAll.Any(e => e.Id == Tpemplois.Id)).Select(Tpemplois => new TypeEmploi { Id = Tpemplois.Id, Libelle = Tpemplois.Libelle, AfficherChargemenDechargementMatin = Tpemplois.AfficherChargemenDechargementMatin, AfficherChargemenDechargementSoir = Tpemplois.AfficherChargemenDechargementSoir, AfficherSelectionVehicule = Tpemplois.AfficherSelectionVehicule, AfficherSelectionVille = Tpemplois.AfficherSelectionVille }).ToList();

                        if (lstNull != null && lstNull.Count > 0)
                        {
                            typeEmploiDBs = lstNull.Select(e => new TypeEmploiDB
                            {
                                Id = e.Id,
                                Libelle = e.Libelle,
                                AfficherChargemenDechargementMatin = e.AfficherChargemenDechargementMatin,
                                AfficherChargemenDechargementSoir = e.AfficherChargemenDechargementSoir,
                                AfficherSelectionVehicule = e.AfficherSelectionVehicule,
                                AfficherSelectionVille = e.AfficherSelectionVille
                            }).ToList();
                        }
                    }
                    else
                    {
                        typeEmploiDBs = Emplois.Select(e => new TypeEmploiDB
                        {
                            Id = e.Id,
                            Libelle = e.Libelle,
                            AfficherChargemenDechargementMatin = e.AfficherChargemenDechargementMatin,
                            AfficherChargemenDechargementSoir = e.AfficherChargemenDechargementSoir,
                            AfficherSelectionVehicule = e.AfficherSelectionVehicule,
                            AfficherSelectionVille = e.AfficherSelectionVille
                        }).ToList();
                    }

                    if (typeEmploiDBs != null && typeEmploiDBs.Count > 0)
                        db.InsertAll(typeEmploiDBs, true);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {

            }
        }

        public List<TypeEmploiDB> TypeEmplois()
        {
            try
            {
                return db.Table<TypeEmploiDB>().ToList();
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
            }
        }

        public TypeEmploiDB GetTypeEmploi(int Id)
        {
            try
            {
                return db.Table<TypeEmploiDB>().Where(e => e.Id == Id).FirstOrDefault();
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Deletes by primary key; rows that refer to this day elsewhere are not touched.
        /// </summary>
        public void DeleteJourneeTravailDB(JourneeTravailDB journeeTravailDB)
        {
            try
            {
                db.Delete(journeeTravailDB);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Calendar days are keyed by Date: only dates not yet stored are inserted, with
        /// typeJourneeAngenda stored as its int value. Values for dates already stored are applied
        /// by UpdateCalendrier, which InsererConfiguration calls right after this.
        /// </summary>
        private void InsererCalendrier(List<CalendrierJourneeTravail> lstcalendrier)
        {
            try
            {
                List<CalendrierJourneeTravailDB> lstAll;
                List<CalendrierJourneeTravailDB> lstcalendrierDB = null;

                if (lstcalendrier != null && lstcalendrier.Count > 0)
                {
                    lstAll = db.Table<CalendrierJourneeTravailDB>().ToList();

                    if (lstAll != null && lstAll.Count > 0)
                    {
                        // Example: stored days D1 and D2, incoming D2 and D3: only D3 is inserted
                        // here, then UpdateCalendrier rewrites both D2 and D3.
                        List<CalendrierJourneeTravail> lstNull = lstcalendrier.Where(Tpcalendrier => !lstAll.Any(e => e.Date == Tpcalendrier.Date)).Select(Tpcalendrier => new CalendrierJourneeTravail { Date = Tpcalendrier.Date, Heure = Tpcalendrier.Heure, Valide = Tpcalendrier.Valide, typeJourneeAngenda = Tpcalendrier.typeJourneeAngenda }).ToList();

                        if (lstNull != null && lstNull.Count > 0)
                        {
                            lstcalendrierDB = lstNull.Select(e => new CalendrierJourneeTravailDB
                            {
                                Date = e.Date,
                                Heure = e.Heure,
                                Valide = e.Valide,
                                typeJourneeAngenda = (int)e.typeJourneeAngenda
                            }).ToList();
                        }
                    }
                    else
                    {
                        lstcalendrierDB = lstcalendrier.Select(e => new CalendrierJourneeTravailDB
                        {
                            Date = e.Date,
                            Heure = e.Heure,
                            Valide = e.Valide,
                            typeJourneeAngenda = (int)e.typeJourneeAngenda
                        }).ToList();
                    }

                    if (lstcalendrierDB != null && lstcalendrierDB.Count > 0)
                        db.InsertAll(lstcalendrierDB, true);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// For each incoming date, finds the stored row with the same Date and rewrites Valide,
        /// Heure and the day type, keeping Id and Date. It runs one query and one Update per day,
        /// with no transaction. A date not stored makes First throw, which is caught and skipped.
        /// Any other error ends the loop silently, so later days keep their old values.
        /// </summary>
        private void UpdateCalendrier(List<CalendrierJourneeTravail> lstcalendrier)
        {
            try
            {
                if (lstcalendrier != null && lstcalendrier.Count > 0)
                {
                    CalendrierJourneeTravailDB calendrierDB = null;
                    foreach (var item in lstcalendrier)
                    {
                        calendrierDB = null;

                        try
                        {
                            calendrierDB = db.Table<CalendrierJourneeTravailDB>().Where(e => e.Date == item.Date).First();
                        }
                        catch (Exception)
                        {

                        }

                        if (calendrierDB != null)
                        {
                            var calendrierModifie = new CalendrierJourneeTravailDB
                            {
                                Id = calendrierDB.Id,
                                Date = calendrierDB.Date,
                                Valide = item.Valide,
                                Heure = item.Heure,
                                typeJourneeAngenda = (int)item.typeJourneeAngenda
                            };

                            db.Update(calendrierModifie);

                        }

                    }

                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Matches the full DateTime exactly, time of day included; the result is null when no
        /// stored row has that value.
        /// </summary>
        public CalendrierJourneeTravailDB GetDateCalendrierMelrirelDB(DateTime date)
        {
            CalendrierJourneeTravailDB calendrierDB = null;

            try
            {
                calendrierDB = db.Table<CalendrierJourneeTravailDB>().Where(e => e.Date == date).FirstOrDefault();
            }
            catch (Exception e)
            {
                throw e;
            }

            return calendrierDB;
        }

        public List<CalendrierJourneeTravailDB> GetCalendrierJourneesDB()
        {
            List<CalendrierJourneeTravailDB> calendrierDB = null;

            try
            {
                calendrierDB = db.Table<CalendrierJourneeTravailDB>().ToList();
            }
            catch (Exception e)
            {
                throw e;
            }

            return calendrierDB;
        }

        /// <summary>
        /// Salary types are keyed by the string Ctyp, compared with case-sensitive Equals in
        /// memory. They are inserted only when absent, and stored labels are never updated.
        /// </summary>
        private void InsererTypeSalarie(List<TypeSalarie> salaries)
        {
            try
            {
                if (salaries != null && salaries.Count > 0)
                {
                    List<TypeSalarieDB> lstall = null;
                    List<TypeSalarieDB> typesalariedbs = null;

                    lstall = db.Table<TypeSalarieDB>().ToList();
                    if (lstall != null && lstall.Count > 0)
                    {
                        // Example: stored Ctyp "A", incoming "A" and "B": only "B" is inserted;
                        // "a" would count as a new code.
                        List<TypeSalarie> lstNull = salaries.Where(tpsals => !lstall.Any(e => tpsals.Ctyp.Equals(e.Ctyp))).Select(tpsals => new TypeSalarie { Ctyp = tpsals.Ctyp, Libelle = tpsals.Libelle }).ToList();

                        if (lstNull != null && lstNull.Count > 0)
                        {
                            typesalariedbs = lstNull.Select(e => new TypeSalarieDB { Ctyp = e.Ctyp, Libelle = e.Libelle }).ToList();

                        }
                    }
                    else
                    {
                        typesalariedbs = salaries.Select(e => new TypeSalarieDB { Ctyp = e.Ctyp, Libelle = e.Libelle }).ToList();
                    }

                    if (typesalariedbs != null && typesalariedbs.Count > 0)
                        db.InsertAll(typesalariedbs, true);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public List<TypeSalarieDB> GetSalaries()
        {
            try
            {
                List<TypeSalarieDB> salarieDBs = db.Table<TypeSalarieDB>().ToList();
                return salarieDBs;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Loads every salary type and filters in memory. First throws when the code is absent and
        /// the exception is rethrown, so an unknown code ends in an exception rather than null.
        /// </summary>
        public TypeSalarieDB GetSalarieByCode(string code)
        {
            TypeSalarieDB typeSalarieDB = null;
            List<TypeSalarieDB> typeSalaries = null;
            try
            {
                typeSalaries = GetSalaries();
                typeSalarieDB = typeSalaries.Where(e => e.Ctyp.Equals(code)).First();
            }
            catch (Exception e)
            {
                throw e;
            }

            return typeSalarieDB;
        }

        /// <summary>
        /// First throws when no absence day has the id.
        /// </summary>
        public JourneeAbsenceDB GetJourneesAbsenceById(int id)
        {
            JourneeAbsenceDB result = null;

            try
            {
                result = db.Table<JourneeAbsenceDB>().Where(e => e.Id == id).First();
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return result;
        }

        /// <summary>
        /// Newest date first.
        /// </summary>
        public List<JourneeAbsenceDB> GetJourneesAbsence()
        {
            List<JourneeAbsenceDB> result = null;

            try
            {
                result = db.Table<JourneeAbsenceDB>().OrderByDescending(e => e.Date).ToList();

            }
            catch (Exception e)
            {
                throw e;
            }

            return result;
        }

        /// <summary>
        /// Replaces every stored absence day, synchronised or not, with the absence entries of the
        /// list, each keeping its date and its morning and afternoon flags.
        /// JourneeTravailDejaSaisie reads this table, so running this before InsererJourneeDeSollo
        /// lets full-day absences block working days on those dates.
        /// </summary>
        public void InsererAbsenceDeSollo(List<Journee> journees)
        {
            try
            {
                JourneeAbsenceDB journAbs = null;

                //Supprime toutes les journées d'absences existantes
                List<JourneeAbsenceDB> lstdejaSynchro = GetJourneesAbsence();


                if (lstdejaSynchro != null && lstdejaSynchro.Count > 0)
                {
                    foreach (var item in lstdejaSynchro)
                    {
                        // Rows are deleted one at a time, outside the insert transaction below.
                        db.Delete(item);
                    }
                }

                if (journees != null && journees.Count > 0)
                {
                    List<Journee> journeesAjout = journees.Where(e => e.EstJourneeAbsence).ToList();

                    if (journeesAjout != null && journeesAjout.Count > 0)
                    {
                        //Insérer dans la base de donnée
                        List<JourneeAbsenceDB> journeeAbsences = new List<JourneeAbsenceDB>();

                        foreach (Journee journee in journeesAjout)
                        {
                            journAbs = new JourneeAbsenceDB() { Date = journee.Date, Matin = journee.AbsenceMatin, ApresMidi = journee.AbsenceAprem};
                            journeeAbsences.Add(journAbs);
                        }

                        if (journeeAbsences.Count > 0)
                        {
                            db.InsertAll(journeeAbsences, true);
                        }
                    }
                }


            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Counting first makes an absent date give null. When two rows share the date,
        /// SingleOrDefault throws and the exception is rethrown.
        /// </summary>
        public JourneeAbsenceDB GetJourneeAbsence(DateTime date)
        {
            JourneeAbsenceDB journeeAbsenceDB = null;
            int count;
            try
            {
                count = db.Table<JourneeAbsenceDB>().Where(e => e.Date == date).Count();

                if(count > 0)
                {
                    journeeAbsenceDB = db.Table<JourneeAbsenceDB>().Where(e => e.Date == date).SingleOrDefault();
                }
                
            }
            catch (Exception e)
            {
                throw e;
            }

            return journeeAbsenceDB;
        }

        /// <summary>
        /// Returns true when no absence row has the same date, false when at least one does.
        /// </summary>
        private bool JourneeAbsenceDejaSaisie(JourneeAbsenceDB journee)
        {
            bool result = false;
            int nbr = 0;

            try
            {
                nbr = db.Table<JourneeAbsenceDB>().Where(e => e.Date == journee.Date).Count();
                result = nbr > 0 ? false : true;
            }
            catch (Exception e)
            {
                throw;
            }

            return result;
        }
        
        /// <summary>
        /// Inserts the row and returns the same instance that was passed in.
        /// </summary>
        public AbscenceDB InsererAbscenceDB(AbscenceDB abscence)
        {
            try
            {
                db.Insert(abscence);
                return abscence;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public AbscenceDB UpdateAbscenceDB(AbscenceDB abscence)
        {
            try
            {
                db.Update(abscence);
                return abscence;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void DeleteAbscenceDB(AbscenceDB abscenceDB)
        {
            try
            {
                db.Delete(abscenceDB);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public List<AbscenceDB> GetAbscencesDB()
        {
            try
            {
               return db.Table<AbscenceDB>().ToList();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Reads all absence requests and keeps, in memory, those whose EstSynchronise is false.
        /// </summary>
        public List<AbscenceDB> GetAbscencesDBNonSynchronise()
        {
            List<AbscenceDB> Tpresult = null;

            List<AbscenceDB> lstAbscences;
            try
            {
                lstAbscences = GetAbscencesDB();

                if (lstAbscences == null || lstAbscences.Count > 0)
                    Tpresult = lstAbscences.Where(e => !e.EstSynchronise).ToList();
                
            }
            catch (Exception e)
            {
                throw e;
            }

            return Tpresult;
        }

        /// <summary>
        /// Loads the server's absence requests. Rows already marked synchronised are deleted and
        /// unsent local requests stay. Each incoming request is converted by
        /// Globals.ConvertirAbscenceToAbscenceDB, marked synchronised and inserted one at a time,
        /// outside any transaction. A null argument only performs the deletion.
        /// </summary>
        public void InsererDemandeAbsenceDeSollo(DemandesAbscence demandesAbscence)
        {
            try
            {
                //Supprime les demandes d'absences déjà synchronisé et non modifié
                List<AbscenceDB> lstdejaSynchro = null;

                // A failed read leaves lstdejaSynchro null and skips the deletion.
                try { lstdejaSynchro = db.Table<AbscenceDB>().Where(e => e.EstSynchronise).ToList(); }
                catch (Exception) { }


                if (lstdejaSynchro != null && lstdejaSynchro.Count > 0)
                {
                    foreach (var item in lstdejaSynchro)
                    {
                        // Each deletion goes through DeleteAbscenceDB, one statement per row.
                        DeleteAbscenceDB(item);
                    }
                }

                if (demandesAbscence != null)
                {
                    if (demandesAbscence.Abscences != null && demandesAbscence.Abscences.Count > 0)
                    {
                        AbscenceDB abscence = null;

                        foreach (var item in demandesAbscence.Abscences)
                        {
                            abscence = Globals.ConvertirAbscenceToAbscenceDB(item);
                            // This mark is what makes the next call delete the row again, and what
                            // keeps the row out of GetAbscencesDBNonSynchronise.
                            abscence.EstSynchronise = true;
                            InsererAbscenceDB(abscence);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally { }
        }

        public AbscenceDB GetAbsenceDB(int id)
        {
            AbscenceDB absenceDB = null;

            try
            {
                absenceDB = db.Table<AbscenceDB>().Where(e => e.Id == id).First();
            }
            catch (Exception e)
            {
                throw e;
            }

            return absenceDB;
        }

        /// <summary>
        /// Empties the excluded-days table whatever its rows' flags, then inserts the incoming
        /// days, marked Synchronise true, in one transaction. A null or empty list leaves the table
        /// empty.
        /// </summary>
        public void InsererJourneesExcluesDeSollo(List<JoursExclu> journees)
        {
            try
            {
                List<JoursExluDB> lst = db.Table<JoursExluDB>().ToList();

                if (lst.Count > 0)
                {
                    foreach (var item in lst)
                    {
                        db.Delete(item);
                    }
                }

                if (journees != null && journees.Count > 0)
                {
                    // Only Jours is copied from each incoming item, and lst is reused to hold the
                    // new rows.
                    lst = journees.Select(e => new JoursExluDB { Jours = e.Jours, Synchronise = true }).ToList();

                    db.InsertAll(lst,true);

                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Returns the first row in whatever order SQLite gives; an empty table or any failure
        /// yields null.
        /// </summary>
        public ModeDB GetModeDB()
        {
            ModeDB mode = null;


            try
            {
                mode =  db.Table<ModeDB>().First();
            }
            catch (Exception)
            {

            }

            return mode;
        }

        /// <summary>
        /// Adds a row without removing the existing ones, and GetModeDB keeps reading whichever row
        /// comes first.
        /// </summary>
        public void InsererModeDB(ModeDB mode)
        {
            try
            {
                db.Insert(mode);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void InsererLiensDB(List<Lien> liens)
        {
            try
            {
                // Links keep the server id as their Id. Update relies on it to find the same row
                // again. Only links not yet stored are inserted.
                liens.ForEach(li => {
                    // One lookup query runs per link. A null list makes ForEach throw, and
                    // InsererConfiguration absorbs that.
                    if (GetLienDB(li.id) == null)
                        db.Insert(new LienDB {
                            Id = li.id,
                            Lien = li.Url
                        });
                });
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void UpdateLiensDB(List<Lien> liens)
        {
            try
            {
                // Only the address changes: the read flags of a stored link are kept.
                liens.ForEach(li => {
                    // A link that is not stored is skipped here; through InsererConfiguration,
                    // InsererLiensDB has already added it.
                    LienDB lienDB = GetLienDB(li.id);
                    if (lienDB != null)
                    {
                        lienDB.Lien = li.Url;
                        db.Update(lienDB);
                    }
                });
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Marks as read and already reported the stored links the server lists as read by this
        /// device. Other rows are left as they are, so a link read here and not yet sent stays
        /// to send. A null list does nothing.
        /// </summary>
        public void GererLien(List<Lien> liensLu)
        {
            try
            {
                if (liensLu == null)
                    return;

                foreach (Lien li in liensLu)
                {
                    LienDB lienDB = GetLienDB(li.id);
                    if (lienDB != null)
                    {
                        lienDB.EstLu = true;
                        lienDB.Synchronise = true;
                        UpdateLienDB(lienDB);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// FirstOrDefault gives null when no link has the id.
        /// </summary>
        public LienDB GetLienDB(int id)
        {
            try
            {
               return db.Table<LienDB>().Where(e => e.Id == id).FirstOrDefault();
            }catch(Exception ex)
            {
                throw ex;
            }
        }

        public void UpdateLienDB(LienDB lienDB)
        {
            try
            {
                db.Update(lienDB);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns the links read on the device whose reading has not yet been reported. Example: a
        /// row with EstLu true and Synchronise false is returned. Once GererLien receives it back
        /// from the server, both flags are true and it drops out.
        /// </summary>
        public List<LienDB> GetLiensDBASynchroniser()
        {
            try
            {
                return db.Table<LienDB>().Where(e => e.EstLu && !e.Synchronise).ToList();
            }catch(Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Loads every comment setting and filters in memory. The result is true when at least one
        /// setting has idpanne equal to id, and false for an empty table.
        /// </summary>
        public bool EstObligatoireCommentairePanne(int id)
        {
            try
            {
                List<ConfigurationTypePanneDossierCommentaireDB> confs = db.Table<ConfigurationTypePanneDossierCommentaireDB>().ToList();
                confs = confs.Where(e => e.idpanne == id).ToList();
                return confs.Any();
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }
    }


}
