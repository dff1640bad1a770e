/* Remplaçant de etape1.dll : chaîne ANO-HOSP et HOSP-PMSI sur le numéro de séjour
   administratif et écrit ANO-PMSI.$$$ ; les patients sans séjour vont dans etape1.err.
   Retour : 0 succès, 1 ANO-HOSP illisible, 2 HOSP-PMSI illisible, 3 sortie non créée,
   4 etape1.err non ouvert, 5 mémoire insuffisante. */
#include "natif.h"

#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define LG_SEJ 20
#define POS_ANO 3       /* codes retour + clé anonyme : ANO-HOSP [3,25) */
#define LG_ANO 22
#define POS_SEJ_ANO 25  /* séjour administratif : ANO-HOSP [25,45) */

int etape1(const char *appDir, const char *anoHosp, const char *hospPmsi)
{
    natif_lignes ano, hosp;
    if (natif_lire_lignes(anoHosp, &ano) != 0)
        return 1;
    if (natif_lire_lignes(hospPmsi, &hosp) != 0) {
        natif_liberer_lignes(&ano);
        return 2;
    }

    /* Index HOSP-PMSI : séjour -> 1re ligne ; suiv chaîne les lignes du même séjour
       dans l'ordre du fichier (SIZE_MAX en fin de chaîne). */
    int res = 0;
    natif_index ix = { 0 };
    size_t *suiv = malloc((hosp.n + 1) * sizeof *suiv);
    if (!suiv || natif_index_creer(&ix, hosp.n, LG_SEJ) != 0)
        res = 5;
    for (size_t i = hosp.n; !res && i-- > 0;) {
        if (hosp.lg[i] < LG_SEJ)
            continue;
        int nouveau;
        size_t *v = natif_index_chercher(&ix, hosp.l[i], &nouveau);
        suiv[i] = nouveau ? SIZE_MAX : *v;
        *v = i;
    }

    /* ANO-PMSI.$$$ dans le dossier du fichier ANO-HOSP */
    size_t lgdos = strlen(anoHosp);
    while (lgdos > 0 && anoHosp[lgdos - 1] != '\\' && anoHosp[lgdos - 1] != '/')
        lgdos--;
    char *dossier = strndup(anoHosp, lgdos);
    char *sortie = dossier ? natif_joindre(dossier, "ANO-PMSI.$$$") : NULL;
    char *err = natif_joindre(appDir, "wks\\etape1.err");
    FILE *fs = NULL, *fe = NULL;
    if (!res && (!sortie || !err))
        res = 5;
    if (!res && (fs = natif_ouvrir(sortie, "wb")) == NULL)
        res = 3;

    for (size_t i = 0; !res && i < ano.n; i++) {
        const char *l = ano.l[i];
        const char *motif = NULL;
        size_t *v = NULL;
        if (ano.lg[i] == 0)
            continue;
        if (ano.lg[i] < POS_SEJ_ANO + LG_SEJ)
            motif = "Ligne ANO-HOSP trop courte";
        else if ((v = natif_index_chercher(&ix, l + POS_SEJ_ANO, NULL)) == NULL)
            motif = "Patient sans séjour HOSP-PMSI";
        if (motif) {
            if (!fe && (fe = natif_ouvrir(err, "ab")) == NULL) {
                res = 4;
                break;
            }
            fprintf(fe, "%s : %s\r\n", motif, l);
            continue;
        }
        for (size_t h = *v; h != SIZE_MAX; h = suiv[h]) {
            /* numéro de séjour PMSI : HOSP-PMSI [20,40), complété par des espaces */
            char pmsi[LG_SEJ + 1];
            size_t lp = hosp.lg[h] - LG_SEJ < LG_SEJ ? hosp.lg[h] - LG_SEJ : LG_SEJ;
            snprintf(pmsi, sizeof pmsi, "%-20.*s", (int)lp, hosp.l[h] + LG_SEJ);
            fwrite(l + POS_ANO, 1, LG_ANO, fs);
            natif_ecrire(fs, pmsi, LG_SEJ);
        }
    }

    if (fs && fclose(fs) != 0 && !res)
        res = 3;
    if (fe && fclose(fe) != 0 && !res)
        res = 4;
    free(dossier);
    free(sortie);
    free(err);
    free(suiv);
    natif_index_liberer(&ix);
    natif_liberer_lignes(&ano);
    natif_liberer_lignes(&hosp);
    return res;
}
