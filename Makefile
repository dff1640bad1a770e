# Construit le dossier d'application app/ : paprica.exe, les remplaçants (stubs/) et les données.
APP := app
NATIFS := $(APP)/libkernel32.so $(APP)/trific.dll $(APP)/librapss.dll $(APP)/etape1.dll $(APP)/etape2.dll
# Noms de la liste de Traitement.CalculSignature qu'aucun code n'appelle : fichiers vides.
VIDES := $(addprefix $(APP)/,atihutils.dll ATIHZipLib64.dll crcmagic.dll sortsol.dll)
export MONO_IOMAP := all
# Encoding.Default de Mono suit la locale : sans locale UTF-8, les accents seraient perdus.
export LANG ?= C.UTF-8
# Tahoma et Microsoft Sans Serif, que les fenêtres nomment, viennent de fonts-wine (fonts.conf).
export FONTCONFIG_FILE := $(CURDIR)/fonts.conf

.PHONY: all gere test run
all: gere $(NATIFS) $(VIDES)

gere:
	dotnet build src/paprica.csproj -v q -nologo

$(APP)/libkernel32.so: stubs/kernel32.c stubs/natif.c stubs/natif.h
	gcc -shared -fPIC -O2 -o $@ $(filter %.c,$^)
$(APP)/librapss.dll: stubs/librapss.c stubs/kernel32.c stubs/natif.c stubs/natif.h
	gcc -shared -fPIC -O2 -o $@ $(filter %.c,$^)
$(APP)/%.dll: stubs/%.c stubs/natif.c stubs/natif.h
	gcc -shared -fPIC -O2 -o $@ $(filter %.c,$^)
$(VIDES):
	touch $@

test: all
	dotnet build tests/paprica.Tests.csproj -v q -nologo
	cd $(APP) && mono xunit.console.exe paprica.Tests.dll -noshadow -parallel none

run: all
	mono $(APP)/paprica.exe
